/*
 * Scopes a set of defaults by installing itself as mGlobal.Defaults on construction and restoring
 * the previous defaults on Dispose, so nested instances must be disposed in reverse order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Melriria.WPF.Controls;

public class ContextDefaults : IDisposable, IDefaults
{
    private IDefaults _save;
    private MemoryDefaults _item;
    private bool disposedValue;

    public ContextDefaults()
    {
        _item = new MemoryDefaults();
        _item._item.Clear();
        // The previous defaults are kept so reads can fall back to them and Dispose can restore
        // them.
        _save = mGlobal.Defaults;
        mGlobal.Defaults = this;
    }
    public bool Contains(string key)
    {
        return _item.Contains(key);
    }

    public object? this[string key]
    {
        // Local values shadow the saved defaults, and writes go only to the local store.
        get
        {
            object result;
            if (_item.Contains(key))
            {
                result = _item[key];
            }
            else
            {
                result = _save[key];
            }
            return result;
        }
        set
        {
            _item[key] = value;
        }
    }
    /// <summary>
    /// Like Contains, this lists only local keys, not the saved ones.
    /// </summary>
    public IEnumerable<string> Keys
    {
        get
        {
            return _item.Keys;

        }
    }
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue && disposing)
        {
            mGlobal.Defaults = _save;
        }
        disposedValue = true;

    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}

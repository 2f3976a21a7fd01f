/*
 * Keeps one shared IDefaults instance for the whole process; it starts as a MemoryDefaults until a
 * caller assigns another.
 */
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls
{
    [StandardModule]
    public sealed class mGlobal
    {
        private static IDefaults _Defaults;
        public static IDefaults Defaults
        {
            get
            {
                return _Defaults;
            }

            // Any assignment, including null, replaces the instance for every later reader.
            set
            {
                _Defaults = value;
            }
        }

        static mGlobal()
        {
            Defaults = new MemoryDefaults();
        }
    }
}

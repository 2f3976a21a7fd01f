// The library's one short example: a WPF program (it runs on Windows) showing an ItemsForm over a
// few records, navigated, added to and deleted from through the library's CommandStack buttons.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Melriria.WPF.Controls;
using Melriria.WPF.Controls.Form;

namespace Melriria.WPF.Example;

public class Person
{
    public string Name { get; set; } = "";
    public int Age { get; set; }
    public decimal Salary { get; set; }
    public DateTime Born { get; set; } = DateTime.Today;
    public bool Active { get; set; }
}

public static class Program
{
    [STAThread]
    public static void Main()
    {
        var app = new Application();
        var form = new ItemsForm
        {
            ButtonMaker = f => new CommandStack { Buttons = "First=MoveFirst,Prior=MovePrior,Next=MoveNext,Last=MoveLast,,Add=AddNew,Delete", CommandSource = f },
        };
        form.ItemsSource = new ObservableCollection<Person>
        {
            new() { Name = "Ann", Age = 34, Salary = 4200m, Born = new DateTime(1990, 5, 1), Active = true },
            new() { Name = "Bob", Age = 41, Salary = 3900.50m, Born = new DateTime(1983, 11, 20) },
            new() { Name = "Cy", Age = 28, Salary = 3100m, Born = new DateTime(1996, 2, 14), Active = true },
        };
        app.Run(new Window { Title = "Melriria.WPF example", Width = 420, Height = 360, Content = form });
    }
}

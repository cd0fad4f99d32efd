// Stand-in for Silverlight for Windows Phone 7.1 (System.Windows): only what the game calls, with a
// XAML reader for Application.LoadComponent and a layout that gives each element its size.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Phone.Controls;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public class Application
    {
        public static Application Current { get; private set; }

        // The phone's dark theme.
        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>
        {
            ["PhoneBackgroundColor"] = Media.Color.FromArgb(255, 0, 0, 0),
            ["PhoneForegroundColor"] = Media.Color.FromArgb(255, 255, 255, 255),
        };
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application()
        {
            // One app a process: the timers of an earlier app no longer run.
            Microsoft.Xna.Framework.GameTimer.Running.Clear();
            Current = this;
        }

        // Reads the XAML embedded as "/assembly;component/path": elements become the types named by
        // their XML namespace, attributes set properties or wire events to the root's methods.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            Fill(component, ReadXaml(Assembly.Load(parts[0]), parts[1]), component);
        }

        // The XAML embedded at path in the assembly, or null where there is none.
        internal static XElement ReadXaml(Assembly assembly, string path)
        {
            using (Stream s = assembly.GetManifestResourceStream(assembly.GetName().Name + "." + path.TrimStart('/').Replace('/', '.')))
                return s == null ? null : XElement.Load(s);
        }

        private static void Fill(object target, XElement xaml, object root)
        {
            Type type = target.GetType();
            foreach (XAttribute a in xaml.Attributes())
            {
                string name = a.Name.LocalName;
                if (name == "Name")
                    ((FrameworkElement)root).names[a.Value] = target;
                if (a.IsNamespaceDeclaration || name == "Class" || name == "Name")
                    continue;
                EventInfo ev = type.GetEvent(name);
                PropertyInfo p = type.GetProperty(name);
                // An attribute that names neither an event nor a property of the element's own
                // type, such as an attached Grid.Row, leaves p null and throws here. Silverlight
                // sets such attached properties.
                if (ev != null)
                    ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, root, a.Value));
                else
                    p.SetValue(target, p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, a.Value)
                        : Convert.ChangeType(a.Value, p.PropertyType, CultureInfo.InvariantCulture));
            }
            foreach (XElement child in xaml.Elements())
            {
                string name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    IList list = (IList)type.GetProperty(name.Substring(name.IndexOf('.') + 1)).GetValue(target);
                    foreach (XElement item in child.Elements())
                        list.Add(Create(item, root));
                }
                else if (target is Controls.Panel panel)
                    panel.Children.Add((UIElement)Create(child, root));
                else
                    type.GetProperty("Content").SetValue(target, Create(child, root));
            }
        }

        private static object Create(XElement xaml, object root)
        {
            string ns = xaml.Name.NamespaceName;
            ns = ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "System.Windows.Controls";
            // Types are looked up only in this assembly, and any assembly= part of a clr-namespace
            // is dropped, unlike Silverlight, which loads the named assembly.
            object element = Activator.CreateInstance(typeof(Application).Assembly.GetType(ns + "." + xaml.Name.LocalName, true));
            Fill(element, xaml, root);
            return element;
        }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public double ActualWidth { get; private set; }
        public double ActualHeight { get; private set; }
        public event EventHandler LayoutUpdated;

        public object FindName(string name)
        {
            return names.TryGetValue(name, out object element) ? element : null;
        }

        // Gives this element its set size, or else the room it is given, then lays out its children.
        internal void Layout(double width, double height)
        {
            ActualWidth = double.IsNaN(Width) ? width : Width;
            ActualHeight = double.IsNaN(Height) ? height : Height;
            // Alignment and a Grid's rows and columns are ignored here: each child is offered the
            // parent's whole size. In Silverlight these decide each child's slot.
            IEnumerable<UIElement> children = this is Controls.Panel panel ? panel.Children
                : this is PhoneApplicationPage page && page.Content != null ? new[] { page.Content } : new UIElement[0];
            foreach (FrameworkElement child in children)
                child.Layout(ActualWidth, ActualHeight);
            LayoutUpdated?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }
        public T NewValue { get; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Media
{
    public record struct Color(byte A, byte R, byte G, byte B)
    {
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color(a, r, g, b);
    }
}

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel
    {
    }

    public class Button : FrameworkElement
    {
        public object Content { get; set; }
        public event EventHandler<RoutedEventArgs> Click;

        // A finger's tap on the button.
        public void Tap() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class Slider : FrameworkElement
    {
        private double value;

        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> ValueChanged;

        public double Value
        {
            get => value;
            // The value is stored as given, without Silverlight's coercion into the Minimum to
            // Maximum range.
            set
            {
                double old = this.value;
                this.value = value;
                if (old != value)
                    ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(old, value));
            }
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }
}

// Named by the game's usings; it uses none of their types.
namespace System.Windows.Controls.Primitives { }
namespace System.Windows.Documents { }
namespace System.Windows.Ink { }
namespace System.Windows.Media.Animation { }
namespace System.Windows.Resources { }

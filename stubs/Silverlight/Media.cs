// Stand-in for Silverlight 4 media types (System.Windows.Media, .Imaging, .Animation): colours,
// brushes, image sources that only hold their address, and storyboards that draw nothing but raise
// Completed on the dispatcher once their duration has passed (a DoubleAnimation on Opacity leaves
// its target at To).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
        public static Color Red => Color.FromArgb(255, 255, 0, 0);
        public static Color Green => Color.FromArgb(255, 0, 128, 0);
        public static Color Blue => Color.FromArgb(255, 0, 0, 255);
        public static Color Yellow => Color.FromArgb(255, 255, 255, 0);
        public static Color Orange => Color.FromArgb(255, 255, 165, 0);
        public static Color Purple => Color.FromArgb(255, 128, 0, 128);
        public static Color Brown => Color.FromArgb(255, 165, 42, 42);
        public static Color Gray => Color.FromArgb(255, 128, 128, 128);
        public static Color DarkGray => Color.FromArgb(255, 169, 169, 169);
        public static Color LightGray => Color.FromArgb(255, 211, 211, 211);
        public static Color Magenta => Color.FromArgb(255, 255, 0, 255);
        public static Color Cyan => Color.FromArgb(255, 0, 255, 255);
        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
    }

    public class Brush : DependencyObject
    {
        public double Opacity { get; set; } = 1;
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
        public override string ToString() => Color.ToString();
    }

    public class ImageSource : DependencyObject { }

    public class GeneralTransform : DependencyObject
    {
        /// <summary>
        /// The point comes back unchanged here. Silverlight maps it through the offset and
        /// transforms between the two elements.
        /// </summary>
        public Point Transform(Point point) => point;
    }


    /// <summary>Walks the element tree (which here is also the logical tree).</summary>
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference) => (reference as FrameworkElement)?.ChildrenOf.Count() ?? 0;

        public static DependencyObject GetChild(DependencyObject reference, int childIndex) => ((FrameworkElement)reference).ChildrenOf.ElementAt(childIndex);
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource { }

    /// <summary>Holds its address; nothing is decoded.</summary>
    public class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
        public override string ToString() => UriSource?.ToString() ?? string.Empty;
    }
}

namespace System.Windows.Media.Effects
{
    public class Effect : DependencyObject { }
}

namespace System.Windows.Media.Animation
{
    public class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        public TimeSpan? BeginTime { get; set; } = TimeSpan.Zero;
        public bool AutoReverse { get; set; }
        public event EventHandler Completed;

        internal void RaiseCompleted() => Completed?.Invoke(this, EventArgs.Empty);

        /// <summary>A timeline without a duration lasts one second, as Silverlight's Automatic does.</summary>
        internal virtual TimeSpan NaturalLength => (BeginTime ?? TimeSpan.Zero) + (Duration.HasTimeSpan ? Duration.TimeSpan : TimeSpan.FromSeconds(1));
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }
    }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        private static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        private static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);

        private object pending;

        public List<Timeline> Children { get; } = new List<Timeline>();

        /// <summary>The element whose names Storyboard.TargetName refers to (set by the XAML loader).</summary>
        internal FrameworkElement NameScopeOwner { get; set; }

        public static void SetTargetName(Timeline element, string name) => element.SetValue(TargetNameProperty, name);
        public static string GetTargetName(Timeline element) => (string)element.GetValue(TargetNameProperty);
        public static void SetTargetProperty(Timeline element, PropertyPath path) => element.SetValue(TargetPropertyProperty, path);
        public static PropertyPath GetTargetProperty(Timeline element) => (PropertyPath)element.GetValue(TargetPropertyProperty);

        internal override TimeSpan NaturalLength
        {
            get
            {
                if (Duration.HasTimeSpan) { return (BeginTime ?? TimeSpan.Zero) + Duration.TimeSpan; }
                // AutoReverse is not counted, so a reversing child still lasts one pass.
                // Silverlight doubles the length of a timeline that reverses.
                TimeSpan children = Children.Count == 0 ? TimeSpan.Zero : Children.Max(c => c.NaturalLength);
                return (BeginTime ?? TimeSpan.Zero) + children;
            }
        }

        /// <summary>Starts (or restarts) it: Completed is raised on the dispatcher once its duration has passed.</summary>
        public void Begin()
        {
            Dispatcher dispatcher = Deployment.Current.Dispatcher;
            if (pending != null) { dispatcher.Cancel(pending); }
            pending = dispatcher.Schedule(NaturalLength, Finish);
        }

        public void Stop()
        {
            // An Opacity already set by Finish stays as set. Silverlight's Stop returns animated
            // properties to their base values.
            if (pending != null) { Deployment.Current.Dispatcher.Cancel(pending); }
            pending = null;
        }

        private void Finish()
        {
            pending = null;
            foreach (Timeline child in Children)
            {
                // Only a DoubleAnimation on Opacity with a To value changes its target. Every
                // other animation leaves its target untouched, unlike Silverlight, which animates
                // whatever property it targets.
                if (child is DoubleAnimation animation && animation.To.HasValue && GetTargetProperty(child)?.Path == "Opacity")
                {
                    string name = GetTargetName(child);
                    if (name != null && NameScopeOwner?.FindName(name) is UIElement target) { target.Opacity = animation.To.Value; }
                }
                child.RaiseCompleted();
            }
            RaiseCompleted();
        }
    }
}

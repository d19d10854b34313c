// Stand-in for Silverlight 4 data binding (System.Windows.Data) and binding validation
// (System.Windows.Controls.Validation): Path (dotted, with [n] indexers), Mode, Converter,
// ConverterParameter, ValidatesOnExceptions. The source is the target's inherited DataContext; a
// getter that throws leaves the target as it is; a TwoWay push whose setter throws marks
// Validation.GetHasError when ValidatesOnExceptions is set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

namespace System.Windows
{
    public sealed class PropertyPath
    {
        public PropertyPath(string path) { Path = path ?? string.Empty; }
        public string Path { get; }
    }
}

namespace System.Windows.Data
{
    public enum BindingMode { OneWay, OneTime, TwoWay }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// Empty here, while Silverlight 4's BindingBase also carries FallbackValue, StringFormat and
    /// TargetNullValue, none of which this binding applies.
    /// </summary>
    public class BindingBase { }

    public class Binding : BindingBase
    {
        /// <summary>
        /// Silverlight's Binding also offers ElementName, RelativeSource, ConverterCulture,
        /// UpdateSourceTrigger and the data-error validation switches. This one has only the
        /// members below.
        /// </summary>
        public Binding() { Path = new PropertyPath(string.Empty); }
        public Binding(string path) { Path = new PropertyPath(path); }

        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; } = BindingMode.OneWay;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public bool ValidatesOnExceptions { get; set; }
        /// <summary>
        /// Stored but not acted on: nothing in this binding raises a BindingValidationError event,
        /// as Silverlight does when this is set.
        /// </summary>
        public bool NotifyOnValidationError { get; set; }
        public object Source { get; set; }
    }

    public class BindingExpressionBase { }

    public class BindingExpression : BindingExpressionBase
    {
        private readonly FrameworkElement target;
        private readonly List<INotifyPropertyChanged> sources = new List<INotifyPropertyChanged>();
        private readonly List<INotifyCollectionChangedSource> collections = new List<INotifyCollectionChangedSource>();
        private bool updatingTarget;

        internal BindingExpression(FrameworkElement target, string targetProperty, Binding binding)
        {
            this.target = target;
            TargetProperty = targetProperty;
            ParentBinding = binding;
        }

        internal string TargetProperty { get; }
        public Binding ParentBinding { get; }
        public object DataItem { get; private set; }

        private PropertyInfo TargetInfo => target.GetType().GetProperty(TargetProperty);

        private string[] Segments
        {
            get
            {
                string path = ParentBinding.Path?.Path ?? string.Empty;
                return path.Replace("[", ".[").Split('.', StringSplitOptions.RemoveEmptyEntries);
            }
        }

        private object Root
        {
            get
            {
                if (ParentBinding.Source != null) { return ParentBinding.Source; }
                if (TargetProperty == "DataContext") { return (target.InheritanceParent as FrameworkElement)?.DataContext; }
                return target.DataContext;
            }
        }

        /// <summary>Reads the source again and sets the target, unless a getter throws.</summary>
        internal void Refresh()
        {
            Unsubscribe();
            object value = Root;
            DataItem = value;
            string[] segments = Segments;
            try
            {
                for (int i = 0; i < segments.Length && value != null; i++)
                {
                    Subscribe(value);
                    value = ReadSegment(value, segments[i]);
                }
                if (value != null) { Subscribe(value); }
            }
            catch (Exception)
            {
                return;
            }

            PropertyInfo info = TargetInfo;
            if (info == null) { return; }
            object converted;
            try
            {
                converted = value;
                if (ParentBinding.Converter != null)
                {
                    if (value == null && Root == null) { return; }
                    converted = ParentBinding.Converter.Convert(value, info.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
                }
                converted = CoerceToTarget(converted, info.PropertyType);
            }
            catch (Exception)
            {
                return;
            }
            if (converted == null && info.PropertyType.IsValueType && Nullable.GetUnderlyingType(info.PropertyType) == null) { return; }

            updatingTarget = true;
            try
            {
                info.SetValue(target, converted);
            }
            finally
            {
                updatingTarget = false;
            }
        }

        internal void OnTargetChanged()
        {
            if (updatingTarget || ParentBinding.Mode != BindingMode.TwoWay) { return; }
            if (target is TextBox && TargetProperty == "Text") { return; }
            UpdateSource();
        }

        /// <summary>Pushes the target's value to the source property.</summary>
        public void UpdateSource()
        {
            string[] segments = Segments;
            if (segments.Length == 0) { return; }
            object owner = Root;
            try
            {
                for (int i = 0; i < segments.Length - 1 && owner != null; i++) { owner = ReadSegment(owner, segments[i]); }
            }
            catch (Exception)
            {
                return;
            }
            if (owner == null) { return; }
            PropertyInfo sourceInfo = owner.GetType().GetProperty(segments[segments.Length - 1]);
            if (sourceInfo == null || !sourceInfo.CanWrite) { return; }

            object value = TargetInfo.GetValue(target);
            try
            {
                if (ParentBinding.Converter != null)
                {
                    value = ParentBinding.Converter.ConvertBack(value, sourceInfo.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
                }
                value = CoerceToSource(value, sourceInfo.PropertyType);
                sourceInfo.SetValue(owner, value);
                Validation.ClearError(target, this);
            }
            catch (Exception ex)
            {
                Exception error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                if (ParentBinding.ValidatesOnExceptions)
                {
                    Validation.SetError(target, this, error);
                }
            }
        }

        private static object ReadSegment(object owner, string segment)
        {
            if (segment.StartsWith("["))
            {
                string index = segment.Trim('[', ']');
                if (owner is IList list) { return list[int.Parse(index, CultureInfo.InvariantCulture)]; }
                PropertyInfo indexer = owner.GetType().GetProperty("Item");
                object key = indexer.GetIndexParameters()[0].ParameterType == typeof(int) ? (object)int.Parse(index, CultureInfo.InvariantCulture) : index;
                return indexer.GetValue(owner, new[] { key });
            }
            PropertyInfo info = owner.GetType().GetProperty(segment);
            if (info != null)
            {
                try
                {
                    return info.GetValue(owner);
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException ?? ex;
                }
            }
            // A public field also resolves here, though Silverlight binds only to properties and
            // leaves such a path unresolved.
            FieldInfo field = owner.GetType().GetField(segment);
            if (field != null) { return field.GetValue(owner); }
            throw new MissingMemberException(owner.GetType().Name, segment);
        }

        private void Subscribe(object value)
        {
            if (value is INotifyPropertyChanged npc)
            {
                npc.PropertyChanged += Source_PropertyChanged;
                sources.Add(npc);
            }
            if (value is System.Collections.Specialized.INotifyCollectionChanged ncc)
            {
                var source = new INotifyCollectionChangedSource(ncc, this);
                collections.Add(source);
            }
        }

        private void Unsubscribe()
        {
            foreach (INotifyPropertyChanged npc in sources) { npc.PropertyChanged -= Source_PropertyChanged; }
            sources.Clear();
            foreach (INotifyCollectionChangedSource source in collections) { source.Detach(); }
            collections.Clear();
        }

        private void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string[] segments = Segments;
            if (string.IsNullOrEmpty(e.PropertyName) || segments.Contains(e.PropertyName))
            {
                Refresh();
            }
        }

        internal static object CoerceToTarget(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) { return value; }
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsInstanceOfType(value)) { return value; }
            if (type == typeof(string)) { return string.Format(CultureInfo.CurrentCulture, "{0}", value); }
            if (type == typeof(object)) { return value; }
            if (underlying.IsEnum) { return Enum.Parse(underlying, value.ToString()); }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
            {
                return System.Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
            }
            if (value is string text) { return Markup.XamlValues.FromString(text, type); }
            return value;
        }

        internal static object CoerceToSource(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) { return value; }
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsInstanceOfType(value)) { return value; }
            if (value is string text)
            {
                if (underlying == typeof(string)) { return text; }
                if (underlying.IsEnum) { return Enum.Parse(underlying, text, true); }
                return System.Convert.ChangeType(text, underlying, CultureInfo.CurrentCulture);
            }
            if (value is IConvertible) { return System.Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture); }
            return value;
        }

        private sealed class INotifyCollectionChangedSource
        {
            private readonly System.Collections.Specialized.INotifyCollectionChanged collection;
            private readonly BindingExpression owner;

            internal INotifyCollectionChangedSource(System.Collections.Specialized.INotifyCollectionChanged collection, BindingExpression owner)
            {
                this.collection = collection;
                this.owner = owner;
                if (owner.Segments.Any(s => s.StartsWith("[")))
                {
                    collection.CollectionChanged += Changed;
                }
            }

            private void Changed(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => owner.Refresh();

            internal void Detach() => collection.CollectionChanged -= Changed;
        }
    }
}

namespace System.Windows.Controls
{
    public class ValidationError
    {
        internal ValidationError(object errorContent, Exception exception) { ErrorContent = errorContent; Exception = exception; }
        public object ErrorContent { get; }
        public Exception Exception { get; }
    }

    /// <summary>Binding validation errors, as Silverlight keeps them per element.</summary>
    public static class Validation
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, Dictionary<System.Windows.Data.BindingExpression, ValidationError>> errors =
            new System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, Dictionary<System.Windows.Data.BindingExpression, ValidationError>>();

        public static bool GetHasError(DependencyObject element) => GetErrors(element).Count > 0;

        public static IList<ValidationError> GetErrors(DependencyObject element)
        {
            return errors.TryGetValue(element, out var list) ? list.Values.ToList() : new List<ValidationError>();
        }

        internal static void SetError(DependencyObject element, System.Windows.Data.BindingExpression binding, Exception exception)
        {
            errors.GetOrCreateValue(element)[binding] = new ValidationError(exception.Message, exception);
        }

        internal static void ClearError(DependencyObject element, System.Windows.Data.BindingExpression binding)
        {
            if (errors.TryGetValue(element, out var list)) { list.Remove(binding); }
        }
    }
}

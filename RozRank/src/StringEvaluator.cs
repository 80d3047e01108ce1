/*
 * Evaluates any Binding, converter included, outside the visual tree by attaching it to its own
 * Value property and reading the resulting string.
 */
using System.Windows;
using System.Windows.Data;

namespace RozRank
{
    public sealed class StringEvaluator : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(string), typeof(StringEvaluator));
        
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
        }

        /// <summary>
        /// Replaces any earlier binding on Value, so one instance can be reused for each cell.
        /// </summary>
        public void SetBinding(BindingBase binding)
        {
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }
    }
}

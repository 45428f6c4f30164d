/*
 * WPF validation rule for a text field that holds a whole number. It parses the text and checks it
 * against an inclusive Min and Max, and its failure message names only the bound that was set.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace TeltaTro.MelsaNex.Dialogs
{
    public class MinMaxRule : ValidationRule
    {
        /// <summary>
        /// A bound left at its int extreme counts as open, and the message choice below relies on
        /// that.
        /// </summary>
        private int _min = int.MinValue, _max = int.MaxValue;
        public MinMaxRule()
        {
        }

        public int Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public int Max
        {
            get { return _max; }
            set { _max = value; }
        }

        static string MB_VALUE_BETWEEN = MiInteropManager.Properties.Resources.LS_MsgBox_ValueBetween;
        static string MB_VALUE_GREATER = MiInteropManager.Properties.Resources.LS_MsgBox_ValueGreater;
        static string MB_VALUE_LESSER = MiInteropManager.Properties.Resources.LS_MsgBox_ValueLesser;
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int intValue = 0;
            try
            {
                // An empty string skips parsing and is checked as 0. A null or non-string value
                // throws here, and the catch turns that, a format error or an overflow into a
                // failed result carrying the exception message.
                if (((string)value).Length > 0)
                {
                    intValue = int.Parse((String)value);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, e.Message);
            }

            // Example: with Min left open and Max 100, the input 150 gets the less-than message.
            // With Min 1 and Max 60, the input 90 gets the between message. With both bounds open,
            // every number passes.
            if (Min == int.MinValue && intValue > Max)
            {
                return new ValidationResult(false, string.Format(MB_VALUE_LESSER, Max));
            }
            if (Max == int.MaxValue && intValue < Min)
            {
                return new ValidationResult(false, string.Format(MB_VALUE_GREATER, Min));
            }

            if (intValue < Min || intValue > Max)
            {
                return new ValidationResult(false, string.Format(MB_VALUE_BETWEEN, Min, Max));
            }
            return new ValidationResult(true, null);
        }
    }
}

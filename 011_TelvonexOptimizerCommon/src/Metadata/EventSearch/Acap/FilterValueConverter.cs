using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;


namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public interface IFilterValueConverter
    {
        string GetValue(string value);
    }

    public class ListFilterValueConverter : IFilterValueConverter
    {

        private readonly Dictionary<string, string> valueList;

        public ListFilterValueConverter(Dictionary<string, string> valueList)
        {
            this.valueList = valueList;
        }
        #region IFilterValueConverter Members

        public string GetValue(string value)
        {
            // A key missing from the table yields an empty string, not the raw value. A null value
            // throws here.
            if (this.valueList.ContainsKey(value))
                return valueList[value];
            return String.Empty;
        }
        #endregion
    }

    /// <summary>
    /// Unit converter for floating point numbers
    /// </summary>
    [Localizable(false)]
    public class UnitConverter : IFilterValueConverter
    {
        #region Public Constructor
        public UnitConverter(string displayUnit, double conversionFactor, double decimals = 0)
        {
            this.DisplayUnit = displayUnit;
            this.conversionFactor = conversionFactor;
            // Only whole numbers give a valid format string; 1.5 would form "F1.5".
            this.decimals = decimals;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Display unit
        /// </summary>
        public string DisplayUnit { get; }

        #endregion

        #region Private Members
        double conversionFactor;
        private double decimals;
        #endregion
        
        #region IFilterValueConverter Members
        public string GetValue(string value)
        {
            double realDoubleValue;
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out realDoubleValue))
                return (realDoubleValue * conversionFactor).ToString($"F{decimals}");
            // A value that does not parse is shown unchanged rather than blanked.
            return value;
        }
        #endregion

        /// <summary>
        /// Convert from display unit value. I.e for decibel-gain, value displayed is in decibel and this function converts it to value to be sent to the device.
        /// </summary>
        /// <param name="displayValue">The value to be converted</param>
        /// <returns></returns>
        public double ConvertFromDisplayValue(double displayValue)
        {
            // A conversion factor of zero gives infinity or NaN rather than throwing.
            return displayValue / conversionFactor;
        }
    }
}

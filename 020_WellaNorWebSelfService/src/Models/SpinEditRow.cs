/*
 * Describes one numeric input row for the UI. It holds an HTML id, a form field name, a label,
 * min/max bounds, a current value and an optional approval threshold. The help text and read-only
 * state are derived from the bounds. SliderEditRow adds step sizes and a zero-value display text,
 * and its constructors set every field themselves.
 */
using System;
using System.Globalization;
using System.Text;

namespace WellaNor.Web.SelfService.Models
{
    public class SpinEditRow
    {
        private bool readOnly;

        public SpinEditRow()
        {
        }

        public SpinEditRow(string htmlId, string formInputName, string label, bool isVisible, decimal? minValue,
                           decimal? maxValue, decimal? approvalValue = null)
        {
            HtmlId = htmlId;
            FormInputName = formInputName;
            Label = label;
            IsVisible = isVisible;
            MinValue = minValue;
            MaxValue = maxValue;
            // The value starts at the minimum; callers set the real value afterwards.
            Value = MinValue;
            ApprovalValue = approvalValue;
        }

        public string HtmlId { get; set; }
        public string FormInputName { get; set; }
        public string Label { get; set; }
        public bool IsVisible { get; set; }

        public bool IsReadOnly
        {
            get
            {
                // Also read-only when the bounds are equal, e.g. 2..2 or both null, even if
                // readOnly is false.
                return readOnly || MinValue == MaxValue;
            }
            set
            {
                readOnly = value;
            }
        }

        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
        public decimal? ApprovalValue { get; set; }
        public decimal? Value { get; set; }

        public string HelpText
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // Help text is produced only when both bounds exist; otherwise it is an empty
                // string.
                if (MaxValue != null && MinValue != null)
                {
                    sb.Append(String.Format(CultureInfo.CurrentCulture, Resources.Messages.SpecifyRange, MinValue.Value, MaxValue.Value));

                    if (ApprovalValue != null)
                    {
                        // The approval note follows the range text after two spaces.
                        sb.Append("  ");
                        sb.Append(string.Format(CultureInfo.CurrentCulture, Resources.Messages.SpecifyApproval, ApprovalValue.Value));
                    }
                }

                return sb.ToString();
            }
        }
    }

    public class SliderEditRow : SpinEditRow
    {
        public SliderEditRow()
        {
        }

        public SliderEditRow(string htmlId, string formInputName, string label, bool isVisible, decimal? minValue,
                             decimal? maxValue, decimal smallStep, decimal largeStep, decimal? approvalValue)
            : this(htmlId, formInputName, label, isVisible, minValue, maxValue, smallStep, largeStep, approvalValue, null)
        {
        }

        public SliderEditRow(string htmlId, string formInputName, string label, bool isVisible, decimal? minValue,
                             decimal? maxValue, decimal smallStep, decimal largeStep, decimal? approvalValue, string zeroValueDisplay)
        {
            HtmlId = htmlId;
            FormInputName = formInputName;
            Label = label;
            IsVisible = isVisible;
            MinValue = minValue;
            MaxValue = maxValue;
            // Value starts at the minimum here too; callers overwrite it afterwards.
            Value = MinValue;
            ApprovalValue = approvalValue;
            SmallStep = smallStep;
            LargeStep = largeStep;
            ZeroValueDisplay = zeroValueDisplay;
        }

        public decimal SmallStep { get; set; }
        public decimal LargeStep { get; set; }
        public string ZeroValueDisplay { get; set; }
    }
}

/*
 * Validates a whole row by joining the object-level Error text of every bound item that implements
 * IDataErrorInfo; the row fails if any such text is non-empty.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telratix.UI
{
    /// <summary>
    /// 行数据校验
    /// </summary>
    public class RowDataValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The cast throws unless the rule is attached to a BindingGroup, so value is the group
            // itself.
            BindingGroup bindingGroup = (BindingGroup)value;

            StringBuilder sbMsg = null;

            foreach (var item in bindingGroup.Items)
            {
                IDataErrorInfo dataErrorInfo = item as IDataErrorInfo;
                if (dataErrorInfo != null)
                {
                    if (!string.IsNullOrEmpty(dataErrorInfo.Error))
                    {
                        if (sbMsg == null) sbMsg = new StringBuilder();
                        // E.g. errors "A" and "B" give "A, B".
                        sbMsg.Append((sbMsg.Length != 0 ? ", " : "") + dataErrorInfo.Error);
                    }
                }
            }
            if (sbMsg != null)
                return new ValidationResult(false, sbMsg.ToString());

            return ValidationResult.ValidResult;
        }
    }
}

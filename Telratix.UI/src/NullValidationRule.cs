/*
 * Rejects a bound value that is null or whose ToString result is empty or whitespace, giving both
 * cases one message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Telratix.UI
{
    /// <summary>
    /// Null验证规则
    /// </summary>
    public class NullValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(false, "不能为空");
            }
            else if (string.IsNullOrWhiteSpace(value.ToString()))
            {
                return new ValidationResult(false, "不能为空");
            }
            // E.g. the number 0 passes, since it prints as "0".
            return new ValidationResult(true, null);
        }
    }
}

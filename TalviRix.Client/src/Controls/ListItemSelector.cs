/*
 * Chooses the chat-message template from two things: whether the message carries an image, and
 * which side it sits on. A SendMessageInfo with an empty or null TaskImage gets a text template,
 * otherwise an image template. Its Location string picks the Left or Right variant. Any other
 * item, or a Location matching neither name, falls through to the base selector.
 */
using TalviRix.Framework.Helpers;
using TalviRix.Framework.Models;
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client.Controls
{
    /// <summary>
    /// 消息模板选择器
    /// </summary>
    public class ListItemSelector: DataTemplateSelector
    {
        public DataTemplate ItemTxtLeft { get; set; }
        public DataTemplate ItemTxtRight { get; set; }
        public DataTemplate ItemImgLeft { get; set; }
        public DataTemplate ItemImgRight { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is SendMessageInfo message)
            {
                if (string.IsNullOrEmpty(message.TaskImage))
                {
                    // Location is compared against the enum member names as strings, so a value of
                    // exactly "Left" matches here.
                    if (message.Location == nameof(CustomLocation.Left))
                    {
                        return ItemTxtLeft;
                    }
                    else if (message.Location == nameof(CustomLocation.Right))
                    {
                        return ItemTxtRight;
                    }
                }
                else if(!string.IsNullOrEmpty(message.TaskImage))
                {
                    if (message.Location == nameof(CustomLocation.Left))
                    {
                        return ItemImgLeft;
                    }
                    else if (message.Location == nameof(CustomLocation.Right))
                    {
                        return ItemImgRight;
                    }
                }
            }
            // Reached for non-SendMessageInfo items and for Locations other than "Left" or
            // "Right".
            return base.SelectTemplate(item, container);
        }
    }
}

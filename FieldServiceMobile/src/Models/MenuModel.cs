/*
 * Describes one menu entry with id, text, icon, Xamarin.Forms background color, visibility and a
 * counter value.
 */
using System;
using Xamarin.Forms;

namespace FieldServiceMobile.Models
{
    public class MenuModel
    {
        public String Id { get; set; }
        public String Text { get; set; }
        public String Icon { get; set; }
        public Color ColorBg { get; set; }
        public bool IsVisible { get; set; }
        public int Contador { get; set; }
    }
}

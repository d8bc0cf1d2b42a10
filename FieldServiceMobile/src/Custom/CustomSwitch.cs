/*
 * Switch subclass that adds four bindable appearance properties: off-track, on-track and thumb
 * colors, plus a thumb image name. The class only stores these values and nothing here draws with
 * them. Each property reads and writes through the usual GetValue and SetValue wrappers.
 */
using FieldServiceMobile.Services;
using Xamarin.Forms;

namespace FieldServiceMobile.Custom
{
    public class CustomSwitch : Switch
    {
        /// <summary>
        /// Defaults to gray. The thumb color has the same gray default, so the off state and the
        /// thumb look alike unless one of them is overridden.
        /// </summary>
        public static readonly BindableProperty SwitchOffColorProperty =
            BindableProperty.Create(
                propertyName: "SwitchOffColor",
                returnType: typeof(Color),
                declaringType: typeof(CustomSwitch),
                defaultValue: Color.Gray);
        public Color SwitchOffColor
        {
            get { return (Color)GetValue(SwitchOffColorProperty); }
            set { SetValue(SwitchOffColorProperty, value); }
        }

        /// <summary>
        /// Defaults to green for the on state.
        /// </summary>
        public static readonly BindableProperty SwitchOnColorProperty =
            BindableProperty.Create(
                propertyName: "SwitchOnColor",
                returnType: typeof(Color),
                declaringType: typeof(CustomSwitch),
                defaultValue: Color.Green);
        public Color SwitchOnColor
        {
            get { return (Color)GetValue(SwitchOnColorProperty); }
            set { SetValue(SwitchOnColorProperty, value); }
        }

        public static readonly BindableProperty SwitchThumbColorProperty =
           BindableProperty.Create(
               propertyName: "SwitchThumbColor",
               returnType: typeof(Color),
               declaringType: typeof(CustomSwitch),
               defaultValue: Color.Gray);
        public Color SwitchThumbColor
        {
            get { return (Color)GetValue(SwitchThumbColorProperty); }
            set { SetValue(SwitchThumbColorProperty, value); }
        }

        /// <summary>
        /// The empty-string default means no image name is given. The value is a plain string
        /// rather than an ImageSource.
        /// </summary>
        public static readonly BindableProperty SwitchThumbImageProperty =
           BindableProperty.Create(
               propertyName: "SwitchThumbImage",
               returnType: typeof(string),
               declaringType: typeof(CustomSwitch),
               defaultValue: string.Empty);
        public string SwitchThumbImage
        {
            get { return (string)GetValue(SwitchThumbImageProperty); }
            set { SetValue(SwitchThumbImageProperty, value); }
        }
    }

}

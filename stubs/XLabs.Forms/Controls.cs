// Stand-in for XLabs.Forms: the two controls the pages use, as plain Xamarin.Forms views.
using System;
using Xamarin.Forms;

namespace XLabs.Enums
{
    public enum ImageOrientation { ImageToLeft, ImageOnTop, ImageToRight, ImageOnBottom, ImageCentered }
}

namespace XLabs.Forms
{
    internal static class Placeholder { }
}

namespace XLabs.Forms.Controls
{
    /// <summary>A button with an image beside its text.</summary>
    public class ImageButton : Button
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton), null);

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(XLabs.Enums.ImageOrientation), typeof(ImageButton), XLabs.Enums.ImageOrientation.ImageToLeft);

        /// <summary>
        /// In this stub Source and Orientation are only stored and nothing draws the image, unlike
        /// XLabs, whose renderer shows it beside the text.
        /// </summary>
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public XLabs.Enums.ImageOrientation Orientation
        {
            get => (XLabs.Enums.ImageOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }
    }

    /// <summary>A check box bound through Checked.</summary>
    public class CheckBox : View
    {
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new EventArgs<bool>((bool)n)));

        public event EventHandler<EventArgs<bool>> CheckedChanged;

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }
    }

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value) { Value = value; }
        public T Value { get; }
    }
}

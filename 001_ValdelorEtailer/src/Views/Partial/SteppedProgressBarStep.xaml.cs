/*
 * Holds one step's title and colour as bindable properties, which the step's XAML binds against.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SteppedProgressBarStep : ContentView
    {
        /// <summary>
        /// The title defaults to null, and the colour defaults to default(Color). Both properties
        /// bind two-way.
        /// </summary>
        public static readonly BindableProperty StepTitleProperty =
            BindableProperty.Create(nameof(StepTitle), typeof(string), typeof(SteppedProgressBarStep), null, BindingMode.TwoWay);
        public static readonly BindableProperty StepColorProperty =
            BindableProperty.Create(nameof(StepColor), typeof(Color), typeof(SteppedProgressBarStep), default(Color), BindingMode.TwoWay);

        public string StepTitle
        {
            get { return (string)GetValue(StepTitleProperty); }
            set { SetValue(StepTitleProperty, value); }
        }

        public Color StepColor
        {
            get { return (Color)GetValue(StepColorProperty); }
            set { SetValue(StepColorProperty, value); }
        }
        public SteppedProgressBarStep()
        {
            InitializeComponent();
            // Binding the view to itself lets the XAML bind straight to StepTitle and StepColor.
            this.BindingContext = this;
        }
    }
}

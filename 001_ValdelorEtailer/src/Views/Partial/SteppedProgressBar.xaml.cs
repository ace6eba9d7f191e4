/*
 * Draws a row of step views inside StepGrid and passes titles and colours down to them. Setting
 * AmountOfStep creates the steps, so it must be set before StepTitles, StepTitle or either colour.
 * CompletedStep must be set before the colours, because they are split at whatever CompletedStep
 * is when the colour is assigned.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SteppedProgressBar : ContentView
    {
        List<SteppedProgressBarStep> StepList = new List<SteppedProgressBarStep>();
        private int _amountOfStep;

        public SteppedProgressBar()
        {
            InitializeComponent();
        }

        public int AmountOfStep 
        {
            get => _amountOfStep;
            set
            {
                _amountOfStep = value;
                // Each column is one star, so every step gets an equal share of the width. For
                // example, four steps take a quarter each.
                for (int i = 0; i < value; i++)
                {
                    StepGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    StepList.Add(new SteppedProgressBarStep());
                }
                for (int i = 0; i < value; i++)
                {
                    StepGrid.Children.Add(StepList[i], i, 0);
                }
            } 
        }

        private List<string> _stepTitles;
        public List<string> StepTitles
        {
            get => _stepTitles;
            set
            {
                _stepTitles = value;
                // Titles are matched to steps by index. A list longer than the step count throws,
                // and a shorter one leaves the later steps' titles unchanged.
                for (int i =0; i < value.Count; i++)
                {
                    StepList[i].StepTitle = value[i];
                }
            }
        }

        private string _stepTitle;
        public string StepTitle
        {
            get => _stepTitle;
            set
            {
                // A null title is ignored. Any other value goes to the step at index
                // CompletedStep.
                if(value != null)
                {
                    _stepTitle = value;
                    StepList[CompletedStep].StepTitle = value;
                }
            }
        }

        private int _completedStep;
        public int CompletedStep
        {
            get { return _completedStep; }
            // Only stores the value and recolours nothing, so colours set earlier keep their old
            // split.
            set
            {
                _completedStep = value;
            }
        }

        private Color _completedStepColor;
        public Color CompletedStepColor
        {
            get => _completedStepColor;
            set
            {
                _completedStepColor = value;
                // The bound is inclusive: with CompletedStep 2, steps 0, 1 and 2 take the
                // completed colour.
                for (int i = 0; i <= CompletedStep; i++)
                {
                    StepList[i].StepColor = CompletedStepColor;
                }
            }
        }

        private Color _incompletedStepColor;
        public Color IncompletedStepColor
        {
            get => _incompletedStepColor;
            set
            {
                _incompletedStepColor = value;
                // Starts just after the completed step. With five steps and CompletedStep 2, only
                // steps 3 and 4 change.
                for (int i =CompletedStep+1; i < StepList.Count; i++)
                {
                    StepList[i].StepColor = IncompletedStepColor;
                }
            }
        }
    }
}

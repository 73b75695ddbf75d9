/*
 * Holds one line of text with its own foreground brush for display. Setting the brush notifies
 * bindings through ViewModelBase; LineText sends no notification.
 */
using System.Windows.Media;

namespace IFCout_Cloud_AS
{
    public class ResultData : ViewModelBase
    {
        public string LineText { get; set; }
        protected Brush foreColor;
        public Brush ForegroundColor
        {
            get { return foreColor; }
            set
            {
                foreColor = value;

                // Raise PropertyChanged whenever the property is updated
                RaisePropertyChanged("ForegroundColor");
            }
        }

        public ResultData()
        {
            ForegroundColor = System.Windows.Media.Brushes.White;
        }
        /// <summary>
        /// Leaves the brush null, unlike the parameterless constructor, which sets it to White.
        /// </summary>
        public ResultData(string text)
        {
            LineText = text;
        }
    }
}

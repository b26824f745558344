using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Each kind of axis supplies the label text; this base class only works out where the labels
    /// go.
    /// </summary>
    public abstract class AxisLabelConverter
    {
            protected GraphViewModel _graph;
            protected bool _isLog;

        protected abstract string GetLabel(double labelValue, bool forcetoInt);

        public AxisLabelConverter(GraphViewModel graphViewModel, bool isLog)
        {
            _graph = graphViewModel;
            _isLog = isLog;
        }

        public void GetLabels(ObservableCollection<BralaNor.AxisLabel> labels, double minValue, double maxValue, int numberCount, bool isXAxisLog)
        {
            labels.Clear();

            // An empty or reversed range leaves the collection cleared, with no labels.
            if (maxValue <= minValue)
            {
                return;
            }
            if (isXAxisLog && numberCount == 0)
            {
                // number of labels for a log scale would be the log base 10 of the max value minus the log base 10 of minimum
                var logMin = Math.Log10(minValue);
                // Convert.ToInt32 rounds to the nearest whole number, so min 1 and max 1000 give 3
                // steps: 1, 10, 100, 1000.
                numberCount = Convert.ToInt32(Math.Log10(maxValue) - logMin);
            }

            foreach (var value in GetValues(minValue, maxValue, numberCount, isXAxisLog))
            {
                // Labels are forced to whole numbers only when maxValue is at least numberCount,
                // e.g. max 5 with 10 labels is not forced.
                labels.Add(new BralaNor.AxisLabel { Value = value, DisplayText = GetLabel(value, maxValue >= numberCount) });
            }

        }

        protected virtual List<double> GetValues(double minValue, double maxValue, int numberCount, bool isXAxisLog)
        {
            List<double> values = new List<double>();
            if (isXAxisLog)
            {
                // get the range and count that go up by powers of 10
                for (int index = 0; index <= numberCount; index++)
                {
                    // Values are min times a power of ten, so they line up on decades only when
                    // minValue is itself a power of ten.
                    values.Add(minValue * Math.Pow(10, index));
                }
            }
            else
            {
                // the interval is the total range divided by the number of labels we want to display
                double interval = (maxValue - minValue) / numberCount;
                double value = minValue;
                for (int index = 0; index <= numberCount + 1; index++)
                {
                    // stop as soon as the max value has been added
                    values.Add(value);
                    if (value == maxValue)
                    {
                        break;
                    }
                    // After numberCount steps the value stops growing, so it is never pushed
                    // beyond the last step.
                    if (index < numberCount)
                    {
                        // extend the value along the axis by the interval, not going past the last count value
                        value += interval;
                    }
                }
            }
            return values;
        }

        public virtual void SetScaleFactor(double scaleFactor)
        {
        }

    }
}

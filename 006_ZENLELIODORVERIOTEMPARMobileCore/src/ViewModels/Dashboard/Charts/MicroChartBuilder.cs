/*
 * Turns a series of values into a minimal line chart for previews, with axes, labels, points and
 * animation turned off. Values below min or above max are drawn in the out-of-bound color. The
 * vertical scale is fixed by scaleMin and scaleMax rather than by the data.
 */
using Microcharts;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard.Charts
{
    public static class MicroChartBuilder
    {
        /// <summary>
        /// Normal line color; out-of-bound points use LineColorOutOfBound.
        /// </summary>
        public static SKColor LineColor = SKColor.Parse("#FF055ED2");

        public static SKColor LineColorOutOfBound = SKColor.Parse("#FFFFBA25");

        public static SKColor BackgroundColor = SKColor.Empty;

        public static Chart BuildPreview(
            IList<Tuple<DateTime, double>> averageTemperatureList,
            double scaleMin,
            double scaleMax,
            double? min = null,
            double? max = null)
        {
            // Stays null when the list is null or empty, so callers must handle a null chart.
            LineChart preview = null;

            if (averageTemperatureList != null)
            {
                if (averageTemperatureList.Any())
                {
                    // Select is deferred, so colors are computed when the chart enumerates the
                    // entries. Bounds are strict: with min 18 and max 24, the values 17.9 and 24.1
                    // are flagged, while 18 and 24 keep the normal color.
                    IEnumerable<ChartEntry> chartEntryEnumerable =
                        averageTemperatureList.Select(x =>
                        {
                            SKColor color = LineColor;
                            if (min.HasValue)
                            {
                                if (x.Item2 < min.Value)
                                {
                                    color = LineColorOutOfBound;
                                }
                            }

                            if (max.HasValue)
                            {
                                if (max.Value < x.Item2)
                                {
                                    color = LineColorOutOfBound;
                                }
                            }

                            return new ChartEntry((float)x.Item2)
                            {
                                Color = color,
                                Label = null,
                                ValueLabel = null
                            };
                        });

                    // MinValue and MaxValue pin the scale, so charts built with the same scale are
                    // drawn to the same vertical range.
                    preview = new LineChart
                    {
                        Entries = chartEntryEnumerable,
                        LineMode = Microcharts.LineMode.Straight,
                        LineSize = 4,
                        LineAreaAlpha = 0,
                        PointMode = PointMode.None,
                        EnableYFadeOutGradient = false,
                        LabelTextSize = 0,
                        MinValue = (float)scaleMin,
                        MaxValue = (float)scaleMax,
                        BackgroundColor = BackgroundColor,
                        ShowYAxisText = false,
                        ShowYAxisLines = false,
                        YAxisPosition = Position.Right,
                        ValueLabelOption = ValueLabelOption.None,
                        AnimationDuration = TimeSpan.Zero,
                        IsAnimated = false

                    };
                }
            }

            return preview;
        }
    }
}

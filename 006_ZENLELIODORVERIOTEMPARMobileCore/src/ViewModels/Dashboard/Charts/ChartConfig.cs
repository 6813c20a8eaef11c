using System;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard.Charts
{
    /// <summary>
    /// Display settings for one chart. Null axis bounds are left to the chart to decide.
    /// </summary>
    public class ChartConfig
    {
        public readonly string HexColorLine = "#055ED2";

        public readonly string HexColorRangeLine = "#FFBA25";

        public DateTime? XAxisScaleMin { get; set; }

        public DateTime? XAxisScaleMax { get; set; }

        /// <summary>
        /// The minimum y value of the y-axis scale.
        /// </summary>
        public double? YAxisScaleMin { get; set; }

        /// <summary>
        /// The maximum y value of the y-axis scale.
        /// </summary>
        public double? YAxisScaleMax { get; set; }

        /// <summary>
        /// Bounds of the warning range, drawn in HexColorRangeLine. A null value means no bound on
        /// that side.
        /// </summary>
        public double? YWarningRangeMin { get; set; }

        public double? YWarningRangeMax { get; set; }
    }
}

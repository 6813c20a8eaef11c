// Stand-in for Microcharts (not served here): the chart model the app builds. Drawing is the
// renderer's part, so the charts only hold their values.
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    public enum LineMode
    {
        None,
        Spline,
        Straight
    }

    public enum PointMode
    {
        None,
        Circle,
        Square
    }

    public enum Position
    {
        Left,
        Right
    }

    public enum ValueLabelOption
    {
        None,
        TopOfChart,
        TopOfElement,
        OverElement
    }

    public class ChartEntry
    {
        public ChartEntry(float? value)
        {
            Value = value;
        }

        public float? Value { get; }

        public SKColor Color { get; set; }

        public string Label { get; set; }

        public string ValueLabel { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; }

        public float MinValue { get; set; }

        public float MaxValue { get; set; }

        public float LabelTextSize { get; set; }

        public SKColor BackgroundColor { get; set; }

        public TimeSpan AnimationDuration { get; set; }

        public bool IsAnimated { get; set; }
    }

    public class PointChart : Chart
    {
        public PointMode PointMode { get; set; }
    }

    /// <summary>
    /// Microcharts' line chart defaults to spline lines of width 3, but in this stub LineMode stays
    /// None and LineSize stays 0 until the app sets them.
    /// </summary>
    public class LineChart : PointChart
    {
        public LineMode LineMode { get; set; }

        public float LineSize { get; set; }

        public byte LineAreaAlpha { get; set; }

        public bool EnableYFadeOutGradient { get; set; }

        public bool ShowYAxisText { get; set; }

        public bool ShowYAxisLines { get; set; }

        public Position YAxisPosition { get; set; }

        public ValueLabelOption ValueLabelOption { get; set; }
    }
}

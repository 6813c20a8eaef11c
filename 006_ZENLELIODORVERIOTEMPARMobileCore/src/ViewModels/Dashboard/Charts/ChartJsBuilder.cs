/*
 * Turns time/value points and a ChartConfig into an HTML page string whose script draws the chart
 * on a canvas. Build projects the points and the config into an anonymous object and serialises it
 * with Json.NET. It then puts the JSON in place of the {chart} marker in the Page template. The
 * script scales every value to the canvas, then draws four grid intervals with labels, the dashed
 * warning lines and then the data line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard.Charts
{
    /// <summary>
    /// Builds a self-contained HTML page that draws a time series on a canvas: the line in
    /// HexColorLine, the warning bounds as dashed lines in HexColorRangeLine, and the axes from the
    /// config's scale bounds (null bounds follow the data).
    /// </summary>
    public static class ChartJsBuilder
    {
        /// <summary>
        /// This is a DateTime of unspecified kind, and DateTime subtraction ignores Kind, so a
        /// local time's wall-clock reading passes through unchanged.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        public static string Build(IList<Tuple<DateTime, double>> data, ChartConfig config)
        {
            // x and y stay parallel arrays in point order. A null scale bound serialises as JSON
            // null, which the script's pick replaces with the data's own minimum or maximum. A
            // null warning bound draws no line.
            var chart = new
            {
                x = data.Select(p => ToMilliseconds(p.Item1)),
                y = data.Select(p => p.Item2),
                xMin = ToMilliseconds(config.XAxisScaleMin),
                xMax = ToMilliseconds(config.XAxisScaleMax),
                yMin = config.YAxisScaleMin,
                yMax = config.YAxisScaleMax,
                warningMin = config.YWarningRangeMin,
                warningMax = config.YWarningRangeMax,
                lineColor = config.HexColorLine,
                rangeColor = config.HexColorRangeLine
            };

            // The serialised object becomes a JavaScript object literal assigned to c in the
            // script.
            return Page.Replace("{chart}", JsonConvert.SerializeObject(chart));
        }

        /// <summary>
        /// Local wall-clock time as milliseconds, so the page shows the times as the phone does.
        /// </summary>
        private static double? ToMilliseconds(DateTime? time) =>
            time.HasValue ? (time.Value - Epoch).TotalMilliseconds : (double?)null;

        /// <summary>
        /// py maps a value to a canvas height. For example, with yMin 18, yMax 22 and a canvas 224
        /// high, the value 20 lands at 224 - 24 - 0.5 * (224 - 8 - 24) = 104. Equal minimum and
        /// maximum are widened by 1 so the scale never divides by zero. day() reads the UTC fields
        /// because the milliseconds already hold local wall-clock time.
        /// </summary>
        private const string Page = @"<!DOCTYPE html>
<html>
<head>
<meta charset=""utf-8"" />
<meta name=""viewport"" content=""width=device-width, initial-scale=1"" />
<style>html, body { margin: 0; height: 100%; } canvas { display: block; width: 100%; height: 100%; }</style>
</head>
<body>
<canvas id=""chart""></canvas>
<script>
var c = {chart};
var canvas = document.getElementById('chart');
var ctx = canvas.getContext('2d');
var w = canvas.clientWidth, h = canvas.clientHeight, ratio = window.devicePixelRatio || 1;
canvas.width = w * ratio; canvas.height = h * ratio; ctx.scale(ratio, ratio);
function pick(v, f) { return v === null ? f : v; }
var xMin = pick(c.xMin, Math.min.apply(null, c.x)), xMax = pick(c.xMax, Math.max.apply(null, c.x));
var yMin = pick(c.yMin, Math.min.apply(null, c.y)), yMax = pick(c.yMax, Math.max.apply(null, c.y));
if (xMax === xMin) { xMax = xMin + 1; }
if (yMax === yMin) { yMax = yMin + 1; }
var padLeft = 40, padRight = 8, padTop = 8, padBottom = 24;
function px(x) { return padLeft + (x - xMin) / (xMax - xMin) * (w - padLeft - padRight); }
function py(y) { return h - padBottom - (y - yMin) / (yMax - yMin) * (h - padTop - padBottom); }
function day(x) { var d = new Date(x); return d.getUTCDate() + '.' + (d.getUTCMonth() + 1) + '. ' + d.getUTCHours() + ':00'; }
ctx.font = '10px sans-serif'; ctx.fillStyle = '#616F7A'; ctx.strokeStyle = '#E0E3E6'; ctx.lineWidth = 1;
for (var i = 0; i <= 4; i++) {
  var v = yMin + (yMax - yMin) * i / 4;
  ctx.beginPath(); ctx.moveTo(padLeft, py(v)); ctx.lineTo(w - padRight, py(v)); ctx.stroke();
  ctx.fillText(v.toFixed(1), 2, py(v) + 3);
}
ctx.fillText(day(xMin), padLeft, h - 6);
ctx.textAlign = 'right'; ctx.fillText(day(xMax), w - padRight, h - 6);
ctx.strokeStyle = c.rangeColor; ctx.setLineDash([4, 4]);
[c.warningMin, c.warningMax].forEach(function (v) {
  if (v !== null) { ctx.beginPath(); ctx.moveTo(padLeft, py(v)); ctx.lineTo(w - padRight, py(v)); ctx.stroke(); }
});
ctx.setLineDash([]); ctx.strokeStyle = c.lineColor; ctx.lineWidth = 2; ctx.beginPath();
for (var j = 0; j < c.x.length; j++) {
  if (j === 0) { ctx.moveTo(px(c.x[j]), py(c.y[j])); } else { ctx.lineTo(px(c.x[j]), py(c.y[j])); }
}
ctx.stroke();
</script>
</body>
</html>";
    }
}

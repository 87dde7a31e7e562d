/*
 * Copies a ChartColor's chart name, chart point and color into a flat object, marking it assigned
 * only when the color's generator is Manual.
 */
using System.Drawing;
using Connectivity.ClientShared.Doc.API.ReportTemplate;
using static Connectivity.ClientShared.Doc.API.ReportTemplate.ChartColor;

namespace Connectivity.Explorer.Document.Admin
{
    class ColorAssignmentDataSource
    {
        public string ChartName { get; set; }
        public string ChartPoint { get; set; }
        public Color Value { get; set; }
        public bool Assigned { get; set; }
        public ColorAssignmentDataSource(ChartColor color)
        {
            ChartName = color.ChartName;
            ChartPoint = color.ChartPoint;
            Value = color.Value;
            // Every generator type other than Manual leaves Assigned false.
            Assigned = color.Generator == GeneratorType.Manual;
        }
    }
}

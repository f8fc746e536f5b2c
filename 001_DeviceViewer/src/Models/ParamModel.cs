/*
 * Display row for one parameter: name, value text and unit.
 */
namespace DeviceViewer.Models
{
    public class ParamModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string MeasUnit { get; set; }
    }
}

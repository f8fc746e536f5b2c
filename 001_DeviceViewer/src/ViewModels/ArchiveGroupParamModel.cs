using System;
using System.Collections.Generic;
using DeviceViewer.Models;

namespace DeviceViewer.ViewModels
{
    /// <summary>
    /// One archive record: its timestamp and the values read for it, as display rows.
    /// </summary>
    public class ArchiveGroupParamModel
    {
        public DateTime DateValue { get; set; }

        public List<ParamModel> Params { get; set; }
    }
}

/*
 * Pairs a name with a Range value and a selection flag that notifies bound views.
 */
using System;
using ReactiveUI;

namespace DeviceViewer.Controls.NbIot
{
    public class RangeItem : ReactiveObject
    {
        public string Name { get; set; }
        public Range Value { get; set; }
        /// <summary>
        /// Only Selected raises change notifications; Name and Value are plain properties and don't
        /// notify.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive]
        public bool Selected { get; set; } = false;
    }
}

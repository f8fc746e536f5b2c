/*
 * Holds one archived parameter's name and a reactive flag for whether it is chosen for archive
 * reading, on by default.
 */
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace DeviceViewer.ViewModels
{
    public class ArchivedParamModel : ReactiveObject
    {
        public string Name { get; set; }

        [Reactive]
        public bool IsVariable { get; set; }

        public ArchivedParamModel(string name)
        {
            Name = name;
            IsVariable = true;
        }

    }
}

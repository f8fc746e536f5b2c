/*
 * Dialog view model that gathers a serial port name and baud rate and reports OK through
 * DialogResult; the port list is read once when the instance is created.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reactive;
using DeviceViewer.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace DeviceViewer.ViewModels
{
  // 設定ウインドウVM
  public class ConnectOptionWindowVM : ReactiveObject , IConnectParam
  {
    /// <summary>ダイアログ結果</summary> 
    [Reactive] public bool? DialogResult { get; set; }

    /// <summary> OKボタンクリック </summary>
    public ReactiveCommand<Unit, Unit> OkCommand { get; }
    /// <summary>ポート名</summary>
    [Reactive] public string PortName { get; set; }
    /// <summary>ポート名リスト</summary>
    public List<string> Ports { get; } = SerialPort.GetPortNames().ToList();

    /// <summary>
    /// No value is set here, so the baud rate stays 0 until it is bound or assigned.
    /// </summary>
    [Reactive] public int Baudrate { get; set; }

    public ConnectOptionWindowVM()
    {
      // Only sets DialogResult to true; nothing is checked first.
      this.OkCommand = ReactiveCommand.Create(()=>{ this.DialogResult = true; });
      // Preselects the last port listed, or null when no ports exist.
      this.PortName = this.Ports.LastOrDefault();
    }
  }
}

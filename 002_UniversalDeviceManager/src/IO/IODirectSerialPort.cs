/*
 * A serial-port channel built on System.IO.Ports.SerialPort and configured from serial link
 * settings. Open must run first to create the port. Send, WaitAnswer, ReceiveNext and Receive then
 * poll the driver buffers with short sleeps and check the cancellation token between waits. Open
 * and these transfer methods catch errors, set ConnectionStateEnum.Exception and return what they
 * got so far instead of throwing. SetTiming and UpdateSettingsWithoutSwitch retune the open port,
 * and CloseChannelAndDispose releases it.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace UniversalDeviceManager.IO
{
    public class IODirectSerialPort : IOChannelA
    {
        /// <summary>
        /// Extra allowance in ms added to the wait budgets in Send and WaitAnswer.
        /// </summary>
        private const int TRANSACTION_DELAY_MAX_MS = 10;
        private const int MIN_WRITE_TIMEOUT_MS = 10;
        /// <summary>
        /// Inter-character gap in ms that ends ReceiveNext and Receive when no new bytes arrive;
        /// SetTiming replaces it.
        /// </summary>
        private int _defaultReadCharToCharTimeoutMS = 250;
        private SerialPort _serialPort;
        private Settings.LinkChannelSettingsSerialPort _settings;

        /// <summary>
        /// Sleep length in ms between polls of the driver buffers.
        /// </summary>
        public readonly int MIN_SLEEEP_THREAD = 3;

        public IODirectSerialPort(Settings.LinkChannelSettingsSerialPort settings, CancellationToken canselToken) : base(canselToken)
        {
            _settings = settings;
        }

        public override void Open()
        {
            try
            {
                // ReadTimeout is the character gap plus 250 ms, which is 500 ms by default. Send
                // recalculates WriteTimeout on each call.
                _serialPort = new SerialPort(_settings.PortName)
                {
                    WriteTimeout = MIN_WRITE_TIMEOUT_MS,
                    ReadTimeout = _defaultReadCharToCharTimeoutMS + 250,
                    BaudRate = _settings.Baudrate,
                    Parity = _settings.Parity,
                    StopBits = _settings.StopBits,
                    DataBits = _settings.DataBits
                };

                // For RS-232, DTR and handshake come from settings, and RTS is set only when
                // Handshake is None. Here DtrEnable and RtsEnable need values, because .Value on
                // null throws and Open then ends in the Exception state.
                if(_settings.ChannelType == IOChannelType.SerialPortRS232)
                {
                    _serialPort.DtrEnable = _settings.DtrEnable.Value;
                    _serialPort.Handshake = _settings.Handshake;
                    if(_settings.Handshake == Handshake.None)
                        _serialPort.RtsEnable = _settings.RtsEnable.Value;
                }
                else
                {
                    // Other channel types run without handshake, and a null DTR or RTS setting
                    // means the line is off.
                    _serialPort.Handshake = Handshake.None;
                    _serialPort.DtrEnable = _settings.DtrEnable != null ? _settings.DtrEnable.Value : false;
                    _serialPort.RtsEnable = _settings.RtsEnable != null ? _settings.RtsEnable.Value : false;
                }


                _serialPort.Open();
                // The state becomes Connected only after the port opens; any failure while
                // building or opening the port lands in the catch below.
                ConnectionState = ConnectionStateEnum.Connected;
            }
            catch(Exception)
            {
                ConnectionState = ConnectionStateEnum.Exception;
            }
        }

        public override void CloseChannelAndDispose()
        {
            if (_serialPort != null)
            {
                if (_serialPort.IsOpen)
                    _serialPort.Close();
                _serialPort.Dispose();
            }
            _serialPort = null;
        }

        public override void ClearRxBuffer()
        {
            // Skipped unless connected.
            if (_serialPort != null && ConnectionState == ConnectionStateEnum.Connected)
            {
                try
                {
                    _serialPort.DiscardInBuffer();
                }
                catch
                {
                    ConnectionState = ConnectionStateEnum.Exception;
                }
            }
        }

        public override int Send(byte[] dataBuf, int offset, int bytesToWrite, int additionalWriteTimeoutMS)
        {
            int rest;
            int sendSoFar = 0;
            int currTimeout = 0;

            try
            {
                // Estimates transmit time as 11 bits per byte at the baud rate, plus 5 %. For
                // example, 100 bytes at 9600 baud gives 105000 / 872.7 ≈ 120 ms. Below 10 ms the
                // minimum applies.
                float timeout_ms = bytesToWrite * 1.05f * 1000 / (_serialPort.BaudRate / 11f);
                if (timeout_ms < MIN_WRITE_TIMEOUT_MS) timeout_ms = MIN_WRITE_TIMEOUT_MS;

                _serialPort.WriteTimeout = (additionalWriteTimeoutMS) + (int)timeout_ms;
                do
                {
                    // Free space in the driver's output buffer. Each write is limited to this so
                    // it does not wait on a full buffer.
                    rest = _serialPort.WriteBufferSize - _serialPort.BytesToWrite;

                    if (rest > 0)
                    {
                        currTimeout = 0;
                        int bytesTosend = ((bytesToWrite - sendSoFar) > rest) ? (rest) : (bytesToWrite - sendSoFar);
                        _serialPort.Write(dataBuf, offset + sendSoFar, bytesTosend);
                        sendSoFar += bytesTosend;
                    }
                    else
                    {
                        // currTimeout grows by 200 per 3 ms sleep. With additionalWriteTimeoutMS =
                        // 0 the loop breaks after one sleep (200 > 10); with 1000 it breaks after
                        // six sleeps (1200 > 1010).
                        if (currTimeout > (TRANSACTION_DELAY_MAX_MS + additionalWriteTimeoutMS))
                        {
                            break;
                        }
                        Thread.Sleep(MIN_SLEEEP_THREAD);
                        currTimeout += 200;
                    }
                }
                while (sendSoFar < bytesToWrite && !CanselToken.IsCancellationRequested);

                // Returns -1 only when cancellation stops a partial send. A full-buffer break
                // returns the count actually sent, which can be below bytesToWrite.
                if (sendSoFar < bytesToWrite && CanselToken.IsCancellationRequested)
                {
                    sendSoFar = -1; // canceled
                }
            }
            catch (Exception ex)
            {
                ConnectionState = ConnectionStateEnum.Exception;
            }

            return sendSoFar; // bytes was sended
        }

        /// <summary>
        /// Polls until bytes arrive, the token is cancelled, or waitAnswerTimeoutMS + 10 ms of
        /// sleeps pass. It reads nothing and returns the number of bytes waiting, 0 on timeout.
        /// </summary>
        public override int WaitAnswer(int waitAnswerTimeoutMS)
        {
            int packetSize = 0;

            try
            {
                _serialPort.ReadTimeout = waitAnswerTimeoutMS;
                int currDelayTick = TRANSACTION_DELAY_MAX_MS + waitAnswerTimeoutMS;

                while ((!CanselToken.IsCancellationRequested) && (_serialPort.BytesToRead == 0 && (currDelayTick > 0)))
                {
                    Thread.Sleep(MIN_SLEEEP_THREAD);
                    currDelayTick -= MIN_SLEEEP_THREAD;
                }

                packetSize = _serialPort.BytesToRead;
            }
            catch (TimeoutException)
            {
                // Nothing to do
            }
            catch (Exception ex)
            {
                ConnectionState = ConnectionStateEnum.Exception;
            }

            return packetSize;
        }

        /// <summary>
        /// Reads up to bytesToRead bytes into dataBuf at offset. Each pass takes only what the
        /// driver already holds, then waits up to the character gap for more. It stops on a silent
        /// gap, on cancel or once enough bytes are read, and returns the count.
        /// </summary>
        public override int ReceiveNext(byte[] dataBuf, int offset, int bytesToRead)
        {
            int currRead = 0;
            try
            {
                _serialPort.ReadTimeout = 2500;
                int rest;
                int totalRest = _serialPort.BytesToRead;
                do
                {
                    int currTimeout = _defaultReadCharToCharTimeoutMS;
                    int bytesTo = bytesToRead - currRead;
                    // A byte count: the smaller of the bytes waiting and the bytes still wanted.
                    int timeoutToBuffer = (totalRest < bytesTo) ? totalRest : bytesTo;
                    rest = _serialPort.Read(dataBuf, offset + currRead, timeoutToBuffer);
                    currRead += rest;

                    totalRest = _serialPort.BytesToRead;
                    if (currRead < bytesToRead)
                    {
                        do
                        {
                            // Sleeps 10 ms while at least 200 ms of the gap remain and 3 ms after
                            // that. With the default 250 ms gap, that is six 10 ms sleeps (250 to
                            // 190) and then 3 ms steps.
                            int sleepTime = (currTimeout < 200) ? 3 : 10;
                            Thread.Sleep(sleepTime);
                            currTimeout -= sleepTime;
                            totalRest = _serialPort.BytesToRead;
                        }
                        while (!CanselToken.IsCancellationRequested &&
                            (totalRest == 0 &&
                           (currTimeout > 0)));
                    }
                }
                while (!CanselToken.IsCancellationRequested &&
                    totalRest > 0 && currRead < bytesToRead);
            }
            catch (TimeoutException)
            {
                // Nothing to do
            }
            catch (Exception ex)
            {
                ConnectionState = ConnectionStateEnum.Exception;
            }

            return currRead;
        }

        /// <summary>
        /// Reads whatever arrives, taking all buffered bytes each time. It stops when a full
        /// character gap passes with nothing new, when maxWaitAnswerMS runs out, or on cancel. No
        /// length limit is passed, so dataBuf needs room from offset for everything received.
        /// </summary>
        public override int Receive(byte[] dataBuf, int offset, int maxWaitAnswerMS)
        {
            int bytesRead = 0;
            try
            {
                _serialPort.ReadTimeout = maxWaitAnswerMS;
                int currTimeout = _defaultReadCharToCharTimeoutMS;
                int rest = 0;
                while (!CanselToken.IsCancellationRequested &&
                       (maxWaitAnswerMS > 0 && (currTimeout > 0)))
                {
                    currTimeout = _defaultReadCharToCharTimeoutMS;
                    do
                    {
                        int bytesInRxBuffer = _serialPort.BytesToRead;
                        if (bytesInRxBuffer > 0)
                        {
                            rest = _serialPort.Read(dataBuf, offset + bytesRead, bytesInRxBuffer);
                            bytesRead += rest;
                            break;
                        }

                        Thread.Sleep(MIN_SLEEEP_THREAD);
                        currTimeout -= MIN_SLEEEP_THREAD;
                        // Only idle polling is charged to the total budget; time spent in Read is
                        // not.
                        maxWaitAnswerMS -= MIN_SLEEEP_THREAD;
                    }
                    while (currTimeout > 0 && maxWaitAnswerMS > 0);
                }
            }
            catch
            {
                ConnectionState = ConnectionStateEnum.Exception;
            }
            return bytesRead;
        }

        /// <summary>
        /// Applies a changed baud rate, parity or stop bits to the open port without reopening it,
        /// then discards pending input. Returns true only when one of these three differed. Other
        /// settings types, port name and data bits are ignored. The settings object given to the
        /// constructor is updated in place.
        /// </summary>
        public override bool UpdateSettingsWithoutSwitch(Settings.LinkChannelSettingsA other)
        {
            Settings.LinkChannelSettingsSerialPort outSettings = other as Settings.LinkChannelSettingsSerialPort;

            if (outSettings != null)
            {
                if (_settings.Baudrate != outSettings.Baudrate || _settings.Parity != outSettings.Parity
                    || _settings.StopBits != outSettings.StopBits)
                {
                    _settings.Baudrate = outSettings.Baudrate;
                    _settings.Parity = outSettings.Parity;
                    _settings.StopBits = outSettings.StopBits;
                    _serialPort.BaudRate = _settings.Baudrate;
                    _serialPort.Parity = _settings.Parity;
                    _serialPort.StopBits = _settings.StopBits;
                    ClearRxBuffer();
                    return true;
                }
            }

            return false;
        }

        public override void SetTiming(Devices.SlaveIOTimings timings)
        {
            // The new gap applies to later ReceiveNext and Receive calls. ReadTimeout keeps the
            // same +250 ms margin as Open. Needs the port created by Open.
            _defaultReadCharToCharTimeoutMS = timings.ReadCharToCharTimeoutMS;
            _serialPort.ReadTimeout = _defaultReadCharToCharTimeoutMS + 250;
        }
    }
}

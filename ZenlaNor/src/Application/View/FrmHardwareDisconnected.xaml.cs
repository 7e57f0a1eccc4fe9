/*
 * Keeps four local flags in step with the per-device connection state of serial connection 0. The
 * constructor registers the window as an observer of that connection, and each frame it delivers
 * calls Update. Update moves onto the window's thread and copies the BlueBody, RedBody, BlueHead
 * and RedHead flags from the connection while the connection is up, or sets all four to false
 * while it is down. OnClosed detaches the window, undoing the constructor's registration.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using CrossCutting.Patterns.ObserverPattern;
using CrossCutting.Settings;
using Domain.Enums;

namespace Application.View
{
    public partial class FrmHardwareDisconnected : Window, IObserver
    {
        #region Atributos

        private BitmapSource _blueBodyImage;
        private BitmapSource _redBodyImage;
        private BitmapSource _blueHeadImage;
        private BitmapSource _redHeadImage;
        /// <summary>
        /// These mirror the last connection state seen for each device; all start false and change
        /// only inside Update.
        /// </summary>
        private bool _blueBodyIsConnected;
        private bool _redBodyIsConnected;
        private bool _blueHeadIsConnected;
        private bool _redHeadIsConnected;

        #endregion

        public FrmHardwareDisconnected()
        {
            InitializeComponent();

            _blueBodyIsConnected = false;
            _redBodyIsConnected = false;
            _blueHeadIsConnected = false;
            _redHeadIsConnected = false;

            // Only instance 0 is observed here; the Detach in OnClosed undoes this registration.
            SerialConnection.GetInstance(0).Attach(this);

            ConfiguraLabels();
        }

        #region Metodos

        public void ConfiguraLabels()
        {
            var language = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsHardwareTest;
        }

        public void ScaleLabels(float scale)
        {
        }

        #endregion

        #region Serial comunication

        public void Update(FrameRecept frameRecept)
        {
            // The untyped catch below swallows every exception from the dispatcher call or the
            // connection, so a failing update never reaches the code that raised it.
            try
            {
                // Update may be called from whatever thread the connection uses; Invoke runs the
                // body synchronously on the window's dispatcher thread and blocks the caller until
                // it finishes.
                Dispatcher.Invoke(() =>
                {
                    if (SerialConnection.GetInstance(0).IsConnected)
                    {

                        // A null frame makes the lifted comparison null > 0 evaluate to false
                        // instead of throwing, so null frames and frames with Value zero or below
                        // skip the device switch.
                        if (frameRecept?.Value > 0)
                        {
                            switch (frameRecept?.Device)
                            {
                                case DeviceEnum.BlueBody:
                                    
                                case DeviceEnum.RedBody:
                                    
                                case DeviceEnum.BlueHead:
                                    
                                case DeviceEnum.RedHead:
                                    break;
                            }
                        }

                        // The flags come from the connection's own properties on every call, not
                        // from the frame, so a frame from any one device refreshes all four.
                        if (SerialConnection.GetInstance(0).BlueBodyIsConnected != this._blueBodyIsConnected)
                        {
                            this._blueBodyIsConnected = SerialConnection.GetInstance(0).BlueBodyIsConnected;
                        }

                        if (SerialConnection.GetInstance(0).RedBodyIsConnected != this._redBodyIsConnected)
                        {
                            this._redBodyIsConnected = SerialConnection.GetInstance(0).RedBodyIsConnected;
                        }

                        if (SerialConnection.GetInstance(0).BlueHeadIsConnected != this._blueHeadIsConnected)
                        {
                            this._blueHeadIsConnected = SerialConnection.GetInstance(0).BlueHeadIsConnected;
                        }

                        if (SerialConnection.GetInstance(0).RedHeadIsConnected != this._redHeadIsConnected)
                        {
                            this._redHeadIsConnected = SerialConnection.GetInstance(0).RedHeadIsConnected;
                        }
                    }
                    else
                    {
                        // While the connection itself is down, every device counts as disconnected
                        // whatever the connection's per-device properties report.
                        if (this._blueBodyIsConnected)
                        {
                            this._blueBodyIsConnected = false;
                        }

                        if (this._redBodyIsConnected)
                        {
                            this._redBodyIsConnected = false;
                        }

                        if (this._blueHeadIsConnected)
                        {
                            this._blueHeadIsConnected = false;
                        }

                        if (this._redHeadIsConnected)
                        {
                            this._redHeadIsConnected = false;
                        }
                    }
                });
            }
            catch
            {
            }
        }

        #endregion

        protected override void OnClosed(EventArgs e)
        {
            // Detaching before base.OnClosed removes the window from the observer list of
            // connection 0 as part of closing.
            SerialConnection.GetInstance(0).Detach(this);
            base.OnClosed(e);
        }
    }
}

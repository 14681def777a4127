using System;
using System.Collections.Generic;
using System.Linq;
using BoxPconn.Tools;
using DeviceStandIn;
using GSDPro;
using LanguageSetting;
using Xunit;

namespace BoxPconn.Tests
{
    /// <summary>
    /// What goes wrong reaches the caller as an exception with its text.
    /// </summary>
    [Collection("Station port")]
    public class ErrorTests : IDisposable
    {
        private readonly StandIn standIn = new StandIn("station.json", "127.0.0.1");
        private readonly AIODevice device = new AIODevice();

        public ErrorTests()
        {
            device.OpenPort("", "127.0.0.1", false);
        }

        public void Dispose()
        {
            device.Dispose();
            standIn.Dispose();
        }

        /// <summary>
        /// Sits between the connection and the real stream and may change what passes.
        /// </summary>
        private class RelayStream : IAIOStream
        {
            private readonly IAIOStream inner;
            /// <summary>
            /// Both hooks pass bytes through unchanged by default; a test replaces one to alter
            /// traffic.
            /// </summary>
            public Func<byte[], byte[]> OnSend = b => b;
            public Func<byte[], byte[]> OnRead = b => b;

            public RelayStream(IAIOStream inner)
            {
                this.inner = inner;
            }

            public bool IsOpened { get { return inner.IsOpened; } }
            public void Open() { inner.Open(); }
            public void Close() { inner.Close(); }
            public void DiscardInBuffer() { inner.DiscardInBuffer(); }
            public void Dispose() { inner.Dispose(); }

            public void SendSync(byte[] datas)
            {
                byte[] send = OnSend(datas);
                if (send != null)
                {
                    inner.SendSync(send);
                }
            }

            public byte[] ReadSync(int length)
            {
                // OnRead gets each chunk the connection reads, at the length the connection asked
                // for, not one whole frame.
                return OnRead(inner.ReadSync(length));
            }
        }

        private RelayStream Relay()
        {
            // The relay wraps the device's own ComStream and becomes the connection's stream, so
            // every later request in the test passes through it.
            RelayStream relay = new RelayStream(device.ComStream);
            device.Connection.AioStream = relay;
            return relay;
        }

        private static byte[] WithCrc(byte[] frame)
        {
            byte[] body = frame.Take(frame.Length - 2).ToArray();
            return body.Concat(body.CRC16()).ToArray();
        }

        [Fact]
        public void DeviceErrorCode_HasTextOfLoadedDescriptionElseHex()
        {
            // With the profile as loaded, the test expects the application-layer code to appear in
            // hex.
            Exception hex = Assert.ThrowsAny<Exception>(() => device.GetModuleBasicInfo(9, 0x2001));
            Assert.Contains(AIOStringInfo.ApplicationLayerErrorCode + "0x00000041", hex.Message);

            // This profile maps error type 0x00000042 to a text; it replaces the shared PubFile
            // profile only for this call, and finally puts the loaded one back so other tests see
            // it.
            ISO15745Profile profile = new ISO15745Profile();
            profile.ProfileBody.ApplicationProcess.ErrorTypeList.Add(new ErrorTypeItem { ErrorType = "0x00000042", TextId = "T_ModuleId" });
            profile.ProfileBody.ApplicationProcess.ExternalTextList.PrimaryLanguage.Add(new TextItem { TextId = "T_ModuleId", Value = "module ID differs" });
            ISO15745Profile loaded = PubFile._iSo15745Profile;
            PubFile._iSo15745Profile = profile;
            try
            {
                Exception text = Assert.ThrowsAny<Exception>(() => device.GetModuleBasicInfo(1, 0x2002));
                Assert.EndsWith(AIOStringInfo.ApplicationLayerErrorCode + "module ID differs", text.Message);
            }
            finally
            {
                PubFile._iSo15745Profile = loaded;
            }
        }

        [Fact]
        public void ModuleResultOfFunctionWrite_IsAnError()
        {
            byte[] name = new byte[32];
            // The write start comes first; the test expects the following entry write to fail with
            // the module function code 0x00000042.
            device.WriteFunctionStar(6);
            Exception ex = Assert.ThrowsAny<Exception>(() =>
                device.WriteFunctionDatas(6, 1, 0x2002, name, 1, 0, 1, name, 0, 0, 0, 0, 0, 0, 0, 0, 0));
            Assert.Contains(AIOStringInfo.ModuleFunctionError + "0x00000042", ex.Message);
        }

        [Fact]
        public void ReplyWithWrongCrc_IsRefused()
        {
            RelayStream relay = Relay();
            // Only chunks longer than 8 bytes are altered; inverting the last byte always changes
            // it, so the reply's CRC check must fail.
            relay.OnRead = b => b.Length > 8 ? b.Take(b.Length - 1).Concat(new byte[] { (byte)~b[b.Length - 1] }).ToArray() : b;
            Exception ex = Assert.ThrowsAny<Exception>(() => device.GetModuleFunctionInfo(0, 0));
            Assert.Contains(" transport layer: CRC computed", ex.Message);
        }

        [Fact]
        public void RequestWithWrongCrc_GetsTransportError()
        {
            RelayStream relay = Relay();
            relay.OnSend = b => b.Take(b.Length - 1).Concat(new byte[] { (byte)~b[b.Length - 1] }).ToArray();
            Exception ex = Assert.ThrowsAny<Exception>(() => device.GetModuleFunctionInfo(0, 0));
            Assert.Contains(AIOStringInfo.TransmissionLayerErrorCode + "0x00000021", ex.Message);
        }

        [Fact]
        public void ReplyForAnotherSlot_IsRefused()
        {
            // The request leaves for slot 2 while the response waits for slot 1.
            RelayStream relay = Relay();
            // The frame is edited in place and then given a new CRC, so only the slot differs; the
            // message names the expected slot 1 first, then 2.
            relay.OnSend = b => { b[12] = 2; return WithCrc(b); };
            Exception ex = Assert.ThrowsAny<Exception>(() => device.GetModuleFunctionInfo(1, 0));
            Assert.Contains(string.Format(AIOStringInfo.SlotNumNotMatch, 1, 2), ex.Message);
        }

        [Fact]
        public void NoStream_IsRefused()
        {
            device.Connection.AioStream = null;
            Exception ex = Assert.ThrowsAny<Exception>(() => device.GetModuleFunctionInfo(0, 0));
            Assert.Contains(AIOStringInfo.NoCommuStream, ex.Message);
        }

        [Fact]
        public void NoReply_IsReadTimeout()
        {
            RelayStream relay = Relay();
            // With the request dropped, nothing ever comes back; the timeout must leave the device
            // still opened.
            relay.OnSend = b => null;
            PconnIoException ex = Assert.Throws<PconnIoException>(() => device.GetModuleFunctionInfo(0, 0));
            Assert.Equal(PconnIoCode.ReadTimeout, ex.ExceptionCode);
            Assert.True(device.IsOpened);
        }

        [Fact]
        public void RefusedConnect_IsAnError()
        {
            standIn.Dispose();
            AIODevice other = new AIODevice();
            Exception ex = Assert.ThrowsAny<Exception>(() => other.OpenPort("", "127.0.0.1", false));
            // The whole message must equal the formatted text, not just contain it.
            Assert.Equal(string.Format(AIOStringInfo.ConnectionFail, "127.0.0.1"), ex.Message);
        }
    }
}

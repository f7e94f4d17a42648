/*
 * Holds one image frame as width, height and a byte array, and converts it to and from bytes
 * through WELSAVOStreamWriter and WELSAVOStreamReader. ToBytes and LoadFromBytes use the same
 * order: width as a short, height as a short, then the data block. A loaded frame keeps the
 * reader's BlockBuffer so that Close can release it.
 */
namespace MelmeNix.LiveVideo
{
    using System;
    using System.IO;

    public class WELSAVOVideoFrameData
    {
        #region Fields

        private BlockBuffer _imageDataBlockBuffer;

        #endregion Fields

        #region Constructors

        public WELSAVOVideoFrameData()
        {
        }

        public WELSAVOVideoFrameData(int width, int height, byte[] data)
        {
            Width = width;
            Height = height;
            Data = data;
        }

        #endregion Constructors

        #region Public Properties

        public int Width { get; set; }
        public int Height { get; set; }
        public byte[] Data { get; set; }

        #endregion Public Properties

        #region Public Methods

        public byte[] ToBytes()
        {
            byte[] bytes = new byte[0];

            using (MemoryStream ms = new MemoryStream())
            {
                WELSAVOStreamWriter streamWriter = new WELSAVOStreamWriter(ms);

                if (streamWriter != null)
                {
                    // The casts keep only 16 bits, so sizes above 32767 wrap: a width of 40000 is
                    // stored and read back as -25536.
                    streamWriter.WriteShort((short)Width);
                    streamWriter.WriteShort((short)Height);
                    streamWriter.WriteBytes(Data);
                    bytes = ms.ToArray();
                }
            }

            return bytes;
        }

        public void LoadFromBytes(byte[] bytes)
        {
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                WELSAVOStreamReader streamReader = new WELSAVOStreamReader(ms);
                this.Width = streamReader.ReadShort();
                this.Height = streamReader.ReadShort();
                this._imageDataBlockBuffer = streamReader.ReadBytes();
                // Data is the BlockBuffer's own array, not a copy made here. A null block leaves
                // Data null.
                this.Data = this._imageDataBlockBuffer?.Buffer;
            }
        }

        public void Close()
        {
            _imageDataBlockBuffer?.Close();
        }

        #endregion Public Methods
    }
}

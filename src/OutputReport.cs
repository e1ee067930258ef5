using System;
using System.Text;

namespace M300Config
{
    public class OutputReport : Report
    {
        public OutputReport() : base()
        { }
        public void SetData(byte[] data, int Sno, int totalLength, int length)
        {
            // Byte 0 stays 0, and the payload starts at byte 4. Data longer than 61 bytes overruns
            // the array and throws.
            Byte[] _arrBytes = new Byte[65];

            Byte[] sn = BitConverter.GetBytes(Sno); //-- index
            Byte[] pn = BitConverter.GetBytes(totalLength); //-- total
            // Only the low byte of Sno is kept, so 256 is sent as 0.
            Array.Copy(sn, 0, _arrBytes, 1, 1);
            // Big-endian on little-endian hosts: totalLength 300 (0x012C) gives 0x01, then 0x2C.
            // Bits above 16 are dropped.
            _arrBytes[2] = pn[1];
            _arrBytes[3] = pn[0];
            
            for (int j = 0; j < data.Length; j++)
            {
                _arrBytes[j + 4] = data[j];
            }
            SetBuffer(_arrBytes);
        }

    }
}

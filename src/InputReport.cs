/*
 * Wraps a received input report, storing every byte after the first as its buffer.
 */
using System;

namespace M300Config
{
    public class InputReport : Report
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public InputReport() : base()
        { }
        public void SetData(Byte[] arrData)
        {
            SetBufferData(arrData);
        }
    }
}

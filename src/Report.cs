/*
 * Base for fixed-size report payloads: it holds one byte array and its length. Subclasses fill the
 * array either by keeping it as given or by copying all but its first byte.
 */
using System;

namespace M300Config
{
    public abstract class Report
    {
        private Byte[] m_arrBuffer;
        private int m_nLength;
        /// <summary>
        ///设置报告缓冲区
        /// </summary>
        /// <param name="arrBytes">报告数据</param>
        protected void SetBuffer(Byte[] arrBytes)
        {
            // The caller's array is stored by reference, so later changes to it show through
            // Buffer.
            m_arrBuffer = arrBytes;
            m_nLength = m_arrBuffer.Length;
        }
        protected void SetBufferData(Byte[] arrBytes)
        {
            // The input needs at least one byte. For example, 65 bytes in gives a 64-byte buffer.
            m_arrBuffer = new Byte[arrBytes.Length - 1];

            Array.Copy(arrBytes, 1, m_arrBuffer, 0, arrBytes.Length - 1);
            m_nLength = m_arrBuffer.Length;
        }
        /// <summary>
        /// 设置与获取报告的值
        /// </summary>
        public Byte[] Buffer
        {
            get
            {
                return m_arrBuffer;
            }
            set
            {
                // BufferLength is not changed here, so it keeps the length set by the last
                // SetBuffer or SetBufferData call.
                m_arrBuffer = value;
            }
        }
        /// <summary>
        /// 获取报告的长度
        /// </summary>
        public int BufferLength
        {
            get
            {
                return m_nLength;
            }
        }
    }
}

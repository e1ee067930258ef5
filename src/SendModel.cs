/*
 * Pairs a command byte array with an integer Sort value, both as plain settable properties without
 * checks.
 */
namespace M300Config
{
    public class SendModel
    {
        private byte[] cmdbyte;

        public byte[] Cmdbyte
        {
            get { return cmdbyte; }
            set { cmdbyte = value; }
        }
        private int sort;

        public int Sort
        {
            get { return sort; }
            set { sort = value; }
        }
    }
}

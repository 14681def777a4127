/*
 * Holds one exchange's raw input and output byte arrays, without validation.
 */
namespace BoxPconn.Model
{
    public class ProcessData
    {
        public byte[] InputDatas { get; set; }
        public byte[] OutputDatas { get; set; }
        public ProcessData() { }
    }
}

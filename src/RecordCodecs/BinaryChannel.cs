/*
 * Channel for a binary signal with a signal name and titles for its low and high states; its
 * DataType is always Binary.
 */
namespace Melvitia.RecordCodecs
{
    public class BinaryChannel : Channel
    {
        public string SignalName { get; set; }
        public string StateLTitle { get; set; }
        public string StateHTitle { get; set; }


        public override DataTypeEnum DataType
        {
            get
            {
                return DataTypeEnum.Binary;
            }
        }
    }
}

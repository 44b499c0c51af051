namespace ARSS.Components
{
    public class ARMarker
    {
        /// <summary>
        /// -1 is the board; any other ID is a hand marker.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 16 doubles in MatrixUtil order.
        /// </summary>
        public double[] TransMatrix { get; set; }
    }
}

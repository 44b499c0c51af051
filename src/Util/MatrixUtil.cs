/*
 * Converts between WPF's Matrix3D and the flat 16-double array that ARMarker.TransMatrix holds, in
 * the order given below. Each method maps element i to the same Matrix3D field, so each undoes the
 * other.
 */
using System.Windows.Media.Media3D;

namespace ARSS.Util
{
    /// <summary>
    /// Matrices as 16 doubles in the order M11 M12 M13 M14 M21 ... M34 OffsetX OffsetY OffsetZ M44.
    /// </summary>
    public class MatrixUtil
    {
        /// <summary>
        /// The array needs at least 16 elements, or indexing throws IndexOutOfRangeException; any
        /// elements after the sixteenth are ignored.
        /// </summary>
        public static Matrix3D GetWPFMatrix(double[] matrix)
        {
            return new Matrix3D(matrix[0], matrix[1], matrix[2], matrix[3],
                                matrix[4], matrix[5], matrix[6], matrix[7],
                                matrix[8], matrix[9], matrix[10], matrix[11],
                                matrix[12], matrix[13], matrix[14], matrix[15]);
        }

        public static double[] GetMatrixFromWPF(Matrix3D matrix)
        {
            return new double[] { matrix.M11, matrix.M12, matrix.M13, matrix.M14,
                                  matrix.M21, matrix.M22, matrix.M23, matrix.M24,
                                  matrix.M31, matrix.M32, matrix.M33, matrix.M34,
                                  matrix.OffsetX, matrix.OffsetY, matrix.OffsetZ, matrix.M44 };
        }
    }
}

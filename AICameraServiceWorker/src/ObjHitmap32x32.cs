using System;

namespace AICameraServiceWorker
{
    /// <summary>
    /// A 32x32 grid over the frame (coordinates 0 to 1): the cells that an object's boxes covered.
    /// </summary>
    class ObjHitmap32x32
    {
        private readonly byte[] bits = new byte[128];   // 1,024 cells, row by row, first cell in the high bit

        public void SetBox(double left, double top, double right, double bottom)
        {
            // Top and bottom may come in either order, but left must not exceed right, or no
            // column is set.
            for (int row = ToCell(Math.Min(top, bottom)); row <= ToCell(Math.Max(top, bottom)); row++)
            {
                for (int column = ToCell(left); column <= ToCell(right); column++)
                {
                    int cell = row * 32 + column;
                    // Example: cell 33 is byte 4, mask 0x40.
                    bits[cell / 8] |= (byte)(0x80 >> (cell % 8));
                }
            }
        }

        private static int ToCell(double position)
        {
            // Clamped so 1.0 and out-of-range values stay in the grid: 0.5 gives cell 16, 1.0
            // gives 31.
            return Math.Min(31, Math.Max(0, (int)(position * 32)));
        }

        public string GetBase64()
        {
            // Always 172 characters, for 128 bytes.
            return Convert.ToBase64String(bits);
        }
    }
}

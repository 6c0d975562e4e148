namespace AICameraServiceWorker
{
    /// <summary>
    /// One box of a tracked object, in frame coordinates from 0 to 1.
    /// </summary>
    class ObjBoundingBox
    {
        public long ObjectId;
        public long Ticks;
        /// <summary>
        /// Edges are fractions of the frame; ObjHitmap32x32 maps each onto 32 cells.
        /// </summary>
        public double left;
        public double top;
        public double right;
        public double bottom;
    }
}

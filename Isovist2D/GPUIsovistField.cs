namespace ZalmeVan.Isovist2D
{
    /// <summary>
    /// The one isovist field of the program, created on the first call of GetInstance.
    /// </summary>
    public class GPUIsovistField
    {
        private static GPUIsovistField _instance;

        private GPUIsovistField()
        {
        }

        public static GPUIsovistField GetInstance()
        {
            if (_instance == null)
            {
                _instance = new GPUIsovistField();
            }
            return _instance;
        }
    }
}

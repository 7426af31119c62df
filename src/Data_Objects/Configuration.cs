namespace SST.Data_Objects
{
    // Settings kept in SST.cfg (JSON), read and written by Utils.GetConfiguration/SetConfiguration
    public class Configuration
    {
        public string ProcessName           { get; set; } = "syncterm";   // program whose window is placed
        public int    PositionX             { get; set; } = 0;
        public int    PositionY             { get; set; } = 0;
        public int    DefaultScale          { get; set; } = 100;          // % of 642x432
        public int    Flags                 { get; set; } = 0;            // Utils.Flags added together
    }
}

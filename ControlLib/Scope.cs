namespace ControlLib
{
    /// <summary>
    /// The layer and application whose macros an ImageMap marks as current.
    /// </summary>
    public class Scope
    {
        public string Layer { get; set; }
        public string App { get; set; }

        public Scope(string layer, string app)
        {
            Layer = layer;
            App = app;
        }
    }
}

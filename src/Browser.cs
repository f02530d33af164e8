namespace MW3
{
    /// <summary>
    /// An installed web browser offered in a function's browser list; Name is what the list shows.
    /// </summary>
    public class Browser
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string IconPath { get; set; }
        public bool DefaultBrowser { get; set; }
    }
}

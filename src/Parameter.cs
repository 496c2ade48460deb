namespace Octopus
{
    /// <summary>
    /// A named value that fills the {%NAME%} placeholders of a step's command.
    /// </summary>
    public class Parameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

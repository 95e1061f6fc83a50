using System.Xml;

/// <summary>
/// Base of the config tables. Parse reads a table from its XML root; subclasses call
/// base.Parse first. ConfigManager also calls Parse(null) after a binary load, so a null node
/// must be accepted.
/// </summary>
public class BaseConfig
{
    public virtual void Parse(XmlNode node)
    {
    }
}

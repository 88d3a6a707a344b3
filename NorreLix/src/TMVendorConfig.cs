using System.Xml.Serialization;

namespace NorreLix
{
}

namespace NorreLix
{
}

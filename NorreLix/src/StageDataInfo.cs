using System.Xml.Serialization;

namespace NorreLix
{
}

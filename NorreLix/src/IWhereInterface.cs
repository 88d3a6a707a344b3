/*
 * Contract with one method that takes a single string and returns true or false.
 */
using System;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace NorreLix
{
    public interface IWhereInterface
    {
        Boolean Execute(String Parameters);
    }
}

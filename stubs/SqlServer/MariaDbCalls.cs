// Stand-in for SQL Server: runs each call on MariaDB and writes what it returns as TDS tokens.
// A stored procedure runs as CALL of the MariaDB procedure of the same name, its parameters matched
// by name; one the call leaves out gets NULL. sp_executesql runs its text as a parameterised query.
using System.Data;
using MySqlConnector;

namespace SqlServerStandIn;

public sealed class MariaDbCalls : IDisposable
{
    readonly MySqlConnection connection;

    public MariaDbCalls(string connectionString)
    {
        var builder = new MySqlConnectionStringBuilder(connectionString) { AllowUserVariables = true };
        connection = new MySqlConnection(builder.ConnectionString);
        connection.Open();
    }

    public void Dispose() => connection.Dispose();

    public void Execute(string sql)
    {
        using var command = new MySqlCommand(sql, connection);
        command.ExecuteNonQuery();
    }

    public void Run(Call call, TdsReply reply, bool batch)
    {
        byte endToken = batch ? (byte)0xfd : (byte)0xfe;
        string procedure = call.Procedure;
        try
        {
            int affected, status = 0;
            if (procedure == null)
            {
                using var command = new MySqlCommand(call.Text, connection);
                foreach (var p in call.Parameters) command.Parameters.AddWithValue("@" + p.Name, p.Value);
                affected = WriteResults(command, reply);
            }
            else
            {
                affected = CallProcedure(procedure, call.Parameters, reply, out status);
            }
            if (!batch) reply.ReturnStatus(status);
            reply.Bytes(TdsReply.Done(endToken, 0x0010, 0xe0, (ulong)Math.Max(affected, 0)));
        }
        catch (MySqlException ex)
        {
            // MariaDB's own error numbers reach SqlClient unchanged, so SqlException.Number shows
            // MariaDB codes; only 2812 and 8145 below match SQL Server's numbers.
            reply.Error(ex.Number == 0 ? 50000 : ex.Number, ex.Message, procedure);
            reply.Bytes(TdsReply.Done(endToken, 0x0002, 0xe0, 0));
        }
        catch (StandInException ex)
        {
            reply.Error(ex.Number, ex.Message, procedure);
            reply.Bytes(TdsReply.Done(endToken, 0x0002, 0xe0, 0));
        }
    }

    int CallProcedure(string procedure, List<CallParameter> given, TdsReply reply, out int status)
    {
        List<(string Name, string Mode)> declared = ReadParameters(procedure);
        if (declared == null)
            throw new StandInException(2812, "Could not find stored procedure '" + procedure + "'.");
        foreach (var p in given)
            if (!declared.Any(d => string.Equals(d.Name, p.Name, StringComparison.OrdinalIgnoreCase)))
                throw new StandInException(8145, "@" + p.Name + " is not a parameter for procedure " + procedure + ".");

        using var command = new MySqlCommand { Connection = connection };
        var arguments = new List<string>();
        var outputs = new List<(string Variable, string Name)>();
        var setOutputs = new List<string>();
        for (int i = 0; i < declared.Count; i++)
        {
            // SQL Server rejects a call that omits a parameter with no default (error 201), but
            // this stub makes no such check.
            var p = given.FirstOrDefault(g => string.Equals(g.Name, declared[i].Name, StringComparison.OrdinalIgnoreCase));
            command.Parameters.AddWithValue("@p" + i, p == null ? DBNull.Value : p.Value);
            if (declared[i].Mode == "IN")
            {
                arguments.Add("@p" + i);
                continue;
            }
            arguments.Add("@o" + i);
            setOutputs.Add("@o" + i + " = " + (declared[i].Mode == "INOUT" ? "@p" + i : "NULL"));
            outputs.Add(("@o" + i, declared[i].Name));
        }
        if (setOutputs.Count > 0)
        {
            command.CommandText = "SET " + string.Join(", ", setOutputs);
            command.ExecuteNonQuery();
        }
        command.CommandText = "CALL `" + procedure + "`(" + string.Join(", ", arguments) + ")";
        int affected = WriteResults(command, reply);

        // Unlike SQL Server, which returns the procedure's RETURN value, the status stays 0 unless
        // the MariaDB procedure has an OUT or INOUT parameter named ReturnValue.
        status = 0;
        if (outputs.Count == 0) return affected;
        command.CommandText = "SELECT " + string.Join(", ", outputs.Select(o => o.Variable));
        command.Parameters.Clear();
        using var reader = command.ExecuteReader();
        reader.Read();
        for (int i = 0; i < outputs.Count; i++)
        {
            object value = reader.GetValue(i);
            if (string.Equals(outputs[i].Name, "ReturnValue", StringComparison.OrdinalIgnoreCase))
            {
                status = value is DBNull ? 0 : Convert.ToInt32(value);
                continue;
            }
            int ordinal = given.FindIndex(g => g.IsOutput && string.Equals(g.Name, outputs[i].Name, StringComparison.OrdinalIgnoreCase));
            if (ordinal >= 0) reply.ReturnValue(ordinal, given[ordinal], value);
        }
        return affected;
    }

    /// <summary>The procedure's parameters in order, or null when there is no such procedure.</summary>
    List<(string, string)> ReadParameters(string procedure)
    {
        using var command = new MySqlCommand(
            "SELECT p.PARAMETER_NAME, p.PARAMETER_MODE FROM information_schema.ROUTINES r " +
            "LEFT JOIN information_schema.PARAMETERS p ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA AND p.SPECIFIC_NAME = r.ROUTINE_NAME " +
            "AND p.ROUTINE_TYPE = 'PROCEDURE' AND p.ORDINAL_POSITION > 0 " +
            "WHERE r.ROUTINE_SCHEMA = DATABASE() AND r.ROUTINE_TYPE = 'PROCEDURE' AND r.ROUTINE_NAME = @name ORDER BY p.ORDINAL_POSITION", connection);
        command.Parameters.AddWithValue("@name", procedure);
        List<(string, string)> list = null;
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            list ??= new List<(string, string)>();
            if (!reader.IsDBNull(0)) list.Add((reader.GetString(0), reader.GetString(1)));
        }
        return list;
    }

    /// <summary>Sends every result set of the command; returns the rows it changed.</summary>
    static int WriteResults(MySqlCommand command, TdsReply reply)
    {
        using var reader = command.ExecuteReader();
        do
        {
            if (reader.FieldCount == 0) continue;
            var schema = reader.GetColumnSchema();
            var columns = new List<(string, TdsType)>();
            for (int i = 0; i < reader.FieldCount; i++) columns.Add((reader.GetName(i), ColumnType(reader.GetFieldType(i), schema[i].NumericScale)));
            reply.ColumnMetadata(columns);
            ulong rows = 0;
            while (reader.Read())
            {
                reply.Bytes(0xd1);
                for (int i = 0; i < columns.Count; i++)
                {
                    columns[i].Item2.WriteValue(reply, reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i));
                }
                rows++;
            }
            reply.Bytes(TdsReply.Done(0xff, 0x0011, 0xc1, rows));
        } while (reader.NextResult());
        reader.Close();
        return reader.RecordsAffected;
    }

    static TdsType ColumnType(Type type, int? scale)
    {
        if (type == typeof(long) || type == typeof(ulong)) return TdsType.BigInt;
        if (type == typeof(int)) return TdsType.Int;
        if (type == typeof(bool)) return TdsType.Bit;
        if (type == typeof(double)) return TdsType.Float;
        if (type == typeof(decimal)) return TdsType.Decimal(scale ?? 0);
        if (type == typeof(DateTime)) return TdsType.DateTime;
        if (type == typeof(Guid)) return TdsType.UniqueIdentifier;
        if (type == typeof(byte[])) return TdsType.Bytes;
        // Types not matched above, such as short, float or sbyte, go out as NVarChar text, so a
        // reader gets a string where a SQL Server smallint, real or tinyint column would give a
        // number.
        return TdsType.String;
    }
}

public sealed class StandInException : Exception
{
    public StandInException(int number, string message) : base(message) { Number = number; }
    public int Number { get; }
}

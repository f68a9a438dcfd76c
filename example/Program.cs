/*
 * Console client that logs in to the back end at the host and port given as arguments and prints
 * the login code and error text. After a successful login it writes one row to provider Ejemplo,
 * prints the last row read back, then prints the server's date.
 */
using System;
using KBeSolicBD;

/// <summary>
/// Does the desktop client's part: dotnet run --project example -- HOST PORT USER PASSWORD
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        KBeSolic solic = new KBeSolic();
        solic.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        int code = solic.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine(code + " " + error);
        if (code == 0)
        {
            int errorCount, recsOut;
            object ownerData = null, parameters = DBNull.Value;
            solic.AS_ApplyUpdates("Ejemplo", new object[] { new object[] { 1, "Primera fila" } }, 0, out errorCount, ref ownerData);
            object[] rows = (object[])solic.AS_GetRecords("Ejemplo", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine(string.Join(", ", (object[])rows[recsOut - 1]));
            Console.WriteLine(solic.BuscarFechaServidor());
        }
        solic.Dispose();
    }
}

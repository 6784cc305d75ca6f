// A COM client's part: creates KNmMLSEC, logs in, reads the server's date and runs one statement.
using System;
using KNmMLSECBD;

namespace Example
{
    class Program
    {
        /// <summary>
        /// Expects five arguments: server, port, user, password and statement; with fewer, the
        /// indexing throws IndexOutOfRangeException.
        /// </summary>
        static void Main(String[] args)
        {
            KNmMLSEC objeto = new KNmMLSEC();
            IKNmMLSEC cliente = objeto;
            Object datosSalida;
            String txtError;

            cliente.Set_Appserver(args[0], args[1]);
            int ret = cliente.ProgramLogin(new Object[] { args[2], args[3] }, out datosSalida, out txtError);
            Console.WriteLine("ProgramLogin: " + ret + " " + txtError);
            // Only a zero return from ProgramLogin counts as a successful login, and only then are
            // the date and the statement requested.
            if (ret == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + cliente.BuscarFechaServidor());
                ret = cliente.EjecutarSQL(new Object[] { args[4] }, out datosSalida, out txtError);
                // The cast assumes EjecutarSQL put an object array in datosSalida; any other value
                // makes it throw.
                Console.WriteLine("EjecutarSQL: " + ret + " " + txtError + String.Join(" | ", (Object[])datosSalida));
            }
            objeto.Dispose();
        }
    }
}

/*
 * Most tests log in first, because the server faults every other call on a session that has not
 * logged in, and the tests expect that fault to reach them as a COMException carrying its text.
 * Restart closes the open connections but keeps the same Server, so stored provider rows survive
 * while each new connection gets a service that is not logged in. Tests use this to check which
 * client calls recover by logging in again.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using KBeSolicBD;
using KBeSolicServer;
using Xunit;

namespace KBeSolicBD.Tests
{
    /// <summary>
    /// Each test drives a real KBeSolic through Set_Appserver against its own stand-in server on a
    /// free loopback port.
    /// </summary>
    public class KBeSolicTests : IDisposable
    {
        /// <summary>
        /// Common shape of EjecutarSQL, Procesar, ProcesarReintegro and Aprobar, so one loop can
        /// call all four; pDataIn is object because the tests pass arrays, DBNull and strings.
        /// </summary>
        private delegate int Call(object pDataIn, out object pDataOut, out string pStError);

        private readonly Server server;
        private readonly int port;
        private readonly KBeSolic solic = new KBeSolic();

        public KBeSolicTests()
        {
            // Binding port 0 lets the system choose a free port, which is read back and released
            // so the Server can bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = new Server(port);
            server.Start();
            solic.Set_Appserver("127.0.0.1", port.ToString());
        }

        public void Dispose()
        {
            server.Stop();
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, solic.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        /// <summary>
        /// Stop closes every open connection and Start listens again on the same port; the client's
        /// next call needs a new session.
        /// </summary>
        private void Restart()
        {
            server.Stop();
            server.Start();
        }

        [Fact]
        public void ProgramLogin_GivesZeroAndTheUser_OrOneAndTheErrorText()
        {
            object dataOut;
            string error;
            // An empty password fails the stub's check that both of the first two entries are
            // non-empty, giving code 1.
            Assert.Equal(1, solic.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave invalidos", error);
            Assert.Equal(0, solic.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void AppliedRows_ComeBackFromGetRecords_AndNameTheProvider()
        {
            Login();
            int errorCount, recsOut;
            object ownerData = null, parameters = DBNull.Value;
            object[] rows = { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
            // The stub's AS_ApplyUpdates returns null, and the test expects the client to hand
            // that back as DBNull.Value.
            Assert.Equal(DBNull.Value, solic.AS_ApplyUpdates("Clientes", rows, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            // A Count of -1 is below zero, so the stub takes every stored row: here both.
            Assert.Equal(rows, solic.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            // Provider names come back as one comma-joined string; this test's server holds rows
            // only under Clientes, so the string is just that name.
            Assert.Equal("Clientes", solic.AS_GetProviderNames());
        }

        [Fact]
        public void DataRowParamsAndExecute_HandBackWhatWasSent()
        {
            Login();
            object ownerData = "dueno", parameters = new object[] { 7, "x" };
            Assert.Equal(new object[] { "a", 1 }, solic.AS_DataRequest("Clientes", new object[] { "a", 1 }));
            Assert.Equal("fila", solic.AS_RowRequest("Clientes", "fila", 0, ref ownerData));
            Assert.Equal("dueno", solic.AS_GetParams("Clientes", ref ownerData));
            // The stub's AS_Execute does nothing, so both ref arguments must come back unchanged.
            solic.AS_Execute("Clientes", "UPDATE", ref parameters, ref ownerData);
            Assert.Equal(new object[] { 7, "x" }, parameters);
            Assert.Equal("dueno", ownerData);
        }

        [Fact]
        public void ProcessingCalls_GiveTheDataAndCodesOfTheService()
        {
            Login();
            object[] data = { "a", 2 };
            object dataOut;
            string error;
            // The stub's Generic returns the input's length, 2 for this array, and echoes the
            // array as output.
            Assert.Equal(2, solic.Generic(data, out dataOut));
            Assert.Equal(data, dataOut);
            foreach (Call call in new Call[] { solic.EjecutarSQL, solic.Procesar, solic.ProcesarReintegro, solic.Aprobar })
            {
                Assert.Equal(0, call(data, out dataOut, out error));
                Assert.Equal(data, dataOut);
                Assert.Equal("", error);
            }
            // GenerarRMT likewise returns the input length, 2.
            Assert.Equal(2, solic.GenerarRMT(data));
            solic.BuscarPathProgramaArreglo(data, "", "", "", out dataOut);
            Assert.Equal(data, dataOut);
        }

        [Fact]
        public void ServerDate_AndCallsWithoutAnswer_SucceedAfterLogin()
        {
            // Calls that return nothing still carry the server's login fault, which the client
            // raises as COMException.
            Assert.Throws<COMException>(() => solic.ActualizarSalidas("PRG01"));
            Assert.Throws<COMException>(() => solic.AsignaEmpresa(new object[] { "EMP01" }));
            Login();
            // The stub returns its own DateTime.Now, so a one-minute window on either side allows
            // for the round trip.
            Assert.InRange(solic.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            solic.ActualizarSalidas("PRG01");
            solic.AsignaEmpresa(new object[] { "EMP01" });
        }

        [Fact]
        public void SetAppserverAgainAndDispose_CloseTheChannel_AndDoNothingBeforeSetAppserver()
        {
            // A KBeSolic that was never pointed at a server can be disposed without throwing.
            new KBeSolic().Dispose();
            Login();
            solic.Set_Appserver("127.0.0.1", port.ToString());
            Login();
            // The second Set_Appserver is expected to close the first connection; SpinUntil waits
            // because the server drops a connection from its count only when that connection's
            // thread sees the close.
            Assert.True(SpinWait.SpinUntil(() => server.Connections == 1, 5000));
            solic.Dispose();
            Assert.Throws<COMException>(() => solic.BuscarFechaServidor());
        }

        [Fact]
        public void CallBeforeLogin_SurfacesTheServiceFault()
        {
            COMException e = Assert.Throws<COMException>(() => solic.AS_GetProviderNames());
            Assert.Equal("Sesion no iniciada", e.Message);
        }

        [Fact]
        public void AfterServerRestart_DataCallsLogInAgain_ExecuteAndGenericDoNot()
        {
            Login();
            int recsOut;
            object ownerData = null, parameters = DBNull.Value;
            Restart();
            // This call succeeds only if the client logs in again on the new connection; Clientes
            // has no rows here, so the reply is empty.
            Assert.Equal(new object[0], solic.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Restart();
            // No provider holds rows, and joining no names gives an empty string.
            Assert.Equal("", solic.AS_GetProviderNames());
            Restart();
            // Unlike the data calls above, AS_Execute and Generic are expected to surface the
            // login fault after a restart.
            Assert.Throws<COMException>(() => solic.AS_Execute("Clientes", "UPDATE", ref parameters, ref ownerData));
            Assert.Throws<COMException>(() => solic.Generic(new object[0], out object _));
        }

        [Fact]
        public void GetRecords_TakesParamsAsDBNullValueOrArray_AndResetsThem()
        {
            Login();
            int recsOut;
            foreach (object value in new object[] { DBNull.Value, 5, new object[] { 5, "x" } })
            {
                // Params starts as DBNull, a scalar or an array, and the test expects the client
                // to leave it as an empty string after each call.
                object parameters = value, ownerData = null;
                solic.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Assert.Equal("", parameters);
            }
        }

        [Fact]
        public void DBNullIsSentAsEmptyString_AndOtherNonArraysFailByCall()
        {
            Login();
            object dataOut;
            // DBNull is expected to go out as a one-element array holding an empty string, which
            // the stub echoes back.
            Assert.Equal(new object[] { "" }, solic.AS_DataRequest("Clientes", DBNull.Value));
            Assert.Equal(1, solic.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            // A plain string makes Generic throw InvalidCastException, while EjecutarSQL and
            // ProgramLogin are expected to turn it into a COMException.
            Assert.Throws<InvalidCastException>(() => solic.Generic("texto", out object _));
            Assert.Throws<COMException>(() => solic.EjecutarSQL("texto", out object _, out string _));
            Assert.Throws<COMException>(() => solic.ProgramLogin("texto", out object _, out string _));
        }
    }
}

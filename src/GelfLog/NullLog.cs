using System.Diagnostics;
using System.Security;
using System.Net.Sockets;
using JsonFx.Json;
using Debug = UnityEngine.Debug;

//--------------------------------------------------------------------------------
// Clase NullLogger para utilizar manualmente
//--------------------------------------------------------------------------------


namespace GelfLog
{
	/*
	 * Clase usada para cualquier tipo de fallo encontrado, se obvian las funciones de la interfaz
	 */
    public class NullLog : IGrayLog
    {

        public NullLog()
        {
        }

        //------------------------------------------- INTERFAZ ILog

        public void Alert(string message)
        {
        }

        public void Crit(string message)
        {
        }

        public void Debug(string message)
        {
        }

        public void Error(string message)
        {
        }

        public void Info(string message)
        {
        }

        public void Warn(string message)
        {
        }

        public void Fatal(string message)
        {
        }

        public void SetUUID(string uuid)
        {
        }
    }
} // namespace GelfLog

/// GrayLog.cs
using System.Diagnostics;
using System;
using System.Globalization;
using System.Text;
using System.Reflection;
using System.Security;
using System.Net.Sockets;
using JsonFx.Json;
using Debug = UnityEngine.Debug;

//--------------------------------------------------------------------------------
// Clase GrayLog
//--------------------------------------------------------------------------------

namespace GelfLog
{
    /// <summary>
    /// One GrayLogMessage is reused for every record; each call overwrites its fields before
    /// sending, while uuid and facility persist between calls.
    /// </summary>
    public class GrayLog : IGrayLog
    {
        //
        //  Campos
        //
        private GrayLogMessage _log = null;     // Objeto GrayLogMessage que contendra la informacion para Graylog
        private readonly Type _fileType;        // Tipo de log
        UdpClient _udpClient;                   // Conexión UDP con Gralogg

        //------------------------------------------- CONSTRUCTOR Y ESTRUCTURA

        public GrayLog(Type fileType)
        {
            _fileType = fileType;
        }

        public static GrayLog CreateInstance(Type fileType) 
        {
            GrayLog log = new GrayLog(fileType);
            // Init swallows every exception and reports false; returning null here lets
            // GrayLogManager substitute a NullLog.
            if (log.Init()) 
            {
                return log;
            }
            return null;
        }

        //------------------------------------------- GET Y SET

        public string UUid
        {
            // Requires Init to have run, which CreateInstance guarantees; an instance built only
            // with the constructor throws here.
            set
            {
                _log.uuid = value;
            }
        }

        public string Facility
        {
            set
            {
                _log.facility = value;
            }
        }

        //------------------------------------------- MÉTODOS PRIVADOS 

        /*
         * Método que se encarga de establecer los campos comunes a todos los mensajes
         */ 
        private bool Init()
        {
            bool success = true;
            try
            {
                // UdpClient(host, port) resolves the host and sets a default remote
                // endpoint, so Send needs no address; a resolution failure lands in the
                // catch. The address is the mode's (DevelopmentSettings), local mode has none.
                _udpClient = new UdpClient(DevelopmentSettings.logServerAddress, DevelopmentSettings.logServerPort);
                _log = new GrayLogMessage();
                _log.version = GrayLogConfiguration._GELF_VERSION;
                _log.host = Environment.MachineName;
                // Fixed fields are set once; facility can be replaced later via Facility, and uuid
                // stays null until SetUUID.
                _log.facility = GrayLogConfiguration._FACILITY;              // Nombre del módulo que envia el mensaje
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }

        /*
         *  Método que se encarga de ejecutar los métodos para obtener los datos comunes
         *  y enviar el mensaje
         */
        private void SendLog(string message)
        {
            // Outside the try, so a null message throws to the caller from message.Length in
            // TruncateMessage.
            PrepareMessage(message);
            try
            {
                string msg = JsonWriter.Serialize(_log);
                byte[] data = GrayLogConfiguration._ENCODING.GetBytes(msg);
                // Serialisation and send failures are dropped, and a UDP datagram can be lost
                // without notice.
                _udpClient.Send(data, data.Length);
            }
            catch (Exception)
            {
            }
        }

        /*
         * Método que establece el mensaje largo
         */
        private void PrepareMessage(string message)
        {
            // With uuid "abc" and message "boom" this gives "uuid[abc]", a newline, then "boom"; a
            // null uuid yields "uuid[]".
            _log.full_message = string.Format("uuid[{0}] {1}{2}", _log.uuid, Environment.NewLine, message);
            _log.short_message = TruncateMessage(message, GrayLogConfiguration._SHORT_MESSAGE_LENGTH);
        }

        /*
         * Método que dado un mensaje, retorna el mensaje con la cantidad de caracteres recibido como parámetro
         */
        private string TruncateMessage(string message, int length)
        {
            // Counts UTF-16 chars: a 300-char message keeps its first 250.
            return (message.Length > length) ? message.Substring(0, length) : message;
        }

        /*
         * Se obtiene información sobre el momento y donde ha sido generado el mensaje de log, y se creea el campo full_info
         */
        private void GetInfo(GrayLogConfiguration.LogLevel level)
        {
            _log.timestamp = DateTime.Now;
            _log.level = (int)level;
            // GetFrame(1): the method that calls the one using stackTrace
            // GetFrame(2): the method that calls the one that is using stackTrace
            // GetFrame(N): method that calls N methods using the stackTrace method
            if (_fileType != null)
            {
                try
                {
                    // true requests file names and line numbers; without debug symbols GetFileName
                    // returns null and the line is 0.
                    StackTrace stackTrace = new StackTrace(true);
                    // Frame 0 is GetInfo, 1 the public level method (Error, Warn and so on), 2 the
                    // code that called it; adding a wrapper layer or letting the JIT inline shifts
                    // this index.
                    StackFrame stackFrame = stackTrace.GetFrame(2);
                    // With no frame, file, line and full_info keep the previous record's values.
                    if (stackFrame != null)
                    {
                        MethodBase methodBase = stackFrame.GetMethod();
                        string className = "N/A";
                        string methodName = "N/A";
                        if (methodBase != null)
                        {
                            methodName = methodBase.Name;
                            if (methodBase.DeclaringType != null)
                            {
                                className = methodBase.DeclaringType.FullName;
                            }
                        }
                        _log.file = stackFrame.GetFileName();
                        _log.line = stackFrame.GetFileLineNumber().ToString(NumberFormatInfo.InvariantInfo);
                        // For example "Game.Player.Spawn(Player.cs:42)".
                        _log.full_info = className + '.' + methodName + '(' + _log.file + ':' + _log.line + ')';
                    }
                }
                catch (SecurityException)
                { //sometimes it doesnt have permissions so we cant run
                }
            }
        }

        //------------------------------------------- INTERFAZ ILog

        public void Alert(string message)
        {
            GetInfo(GrayLogConfiguration.LogLevel.Alert);
            SendLog(message);
        }

        public void Crit(string message)
        {
            GetInfo(GrayLogConfiguration.LogLevel.Critical);
            SendLog(message);
        }

        public void Debug(string message)
        {
            GetInfo(GrayLogConfiguration.LogLevel.Debug);
            SendLog(message);
        }

        public void Error(string message)
        {
            GetInfo(GrayLogConfiguration.LogLevel.Error);
            SendLog(message);
        }

        public void Info(string message)
        {
            GetInfo(GrayLogConfiguration.LogLevel.Information);
            SendLog(message);
        }

        public void Warn(string message)
        {
            GetInfo(GrayLogConfiguration.LogLevel.Warning);
            SendLog(message);
        }

        public void Fatal(string message)
        {
            // Fatal maps to Emergency (0), the most severe level.
            GetInfo(GrayLogConfiguration.LogLevel.Emergency);
            SendLog(message);
        }

        public void SetUUID(string uuid)
        {
            // Stored on the shared message, so it appears in every later record's uuid field and
            // full_message.
            _log.uuid = uuid;
        }

    }
} // namespace GelfLog

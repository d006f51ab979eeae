using System.Diagnostics;
using System.Text;
using JsonFx.Json;

namespace GelfLog
{
    public class GrayLogConfiguration
    {
        //
        //  Campos inmutables
        //
        public const string _REMOTE_ADDRESS_STAGE = "graylog-stage.example";      // Servidor Graylog Stage
        public const string _REMOTE_ADDRESS_DEV = "graylog-dev.example";       // Servidor GRaylog DEV
        public const string _REMOTE_ADDRESS_PRODUCTION = "graylog-production.example";       // Servidor GRaylog PRODUCTION
        /// <summary>
        /// 12201 is the usual GELF UDP port.
        /// </summary>
        public const int _REMOTE_PORT = 12201;                                      // Puerto UDP usado
        public const string _GELF_VERSION = "1.0";                                  // Versión del log GELF usado
        public const int _MAX_CHUNK_SIZE = 1024;                                    // Tamaño máximo de mensaje
        /// <summary>
        /// Applied by GrayLog.TruncateMessage to short_message only; full_message is sent at full
        /// length.
        /// </summary>
        public const int _SHORT_MESSAGE_LENGTH = 250;                               // Tamaño máximo del short_message
        public const string _FACILITY = "zero.native";                              // Nombre del módulo que envia mensaje común
        public const string _FACILITY_BALANCE = "zero.balancing";					// Facility para los mensajes de Balance

        //
        //  Enumerados
        //

		// Niveles de las trazas de log en GrayLog
        public enum LogLevel
        {
            /// <summary>
            /// Follows syslog severities, lower number more severe; GrayLog sends the int, so
            /// renumbering changes the level recorded for every message.
            /// </summary>
            Emergency   = 0,
            Alert       = 1,
            Critical    = 2,
            Error       = 3,
            Warning     = 4,
            Notice      = 5,
            Information = 6,    
            Debug       = 7
        };

        /// <summary>
        /// GrayLog.SendLog turns the JSON into bytes with this before sending.
        /// </summary>
        public static Encoding _ENCODING = Encoding.UTF8;

        public GrayLogConfiguration()
        {
        }

    }

} // namespace GelfLog

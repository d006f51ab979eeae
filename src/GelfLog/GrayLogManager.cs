using System;
using System.Text;
using JsonFx.Json;

namespace GelfLog
{
    public class GrayLogManager
    {
        //------------------------------------------- CONSTRUCTOR Y ESTRUCTURA

        public GrayLogManager()
        {
        }

        //------------------------------------------- MÉTODO ESTÁTICOS 

        /// <summary>
        /// Static method to get a logger
        /// </summary>
        /// <param name="type">The type to get a logger for</param>
        /// <returns>A GrayLog logger, or a NullLog if it could not be created</returns>
        public static IGrayLog GetLogger(Type type)
        {
            // Never returns null: any setup failure yields a NullLog that drops all calls.
            GrayLog instance = GrayLog.CreateInstance(type);
            if (instance != null) 
            {
                return instance;
            }
            // si llegamos hasta aqui es que fallo
            return new NullLog();
            
        }

        /*
         * Método que convierte un log en formato JSON
         */
        public static string RenderLog(GrayLogMessage message)
        {
            // Serialises with JsonWriter like GrayLog.SendLog, but returns the text instead of
            // sending it.
            var builder = new StringBuilder();
            JsonWriter writer = new JsonWriter(builder);
            writer.Write(message);
            return builder.ToString();
        }
    }
} // namespace GelfLog

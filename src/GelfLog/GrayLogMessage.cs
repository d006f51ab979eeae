using JsonFx.Json;
using System;

namespace GelfLog
{
	/// <summary>
	/// Public field names become the JSON keys, so renaming a field renames its key in every
	/// record.
	/// </summary>
	public class GrayLogMessage : Model
	{
		//------------------------------------------- INFORMACIÓN DEL CODIGO


		public string facility;         // Módulo del que se envía el mensaje
		public string file;             // Archivo en el que se envia el mensaje
		public string full_message;     // Mensaje completo incluido informacion del archivo desde el que se envia
		public string host;             // NOmbre de la máquina donde se produce el mensaje -> System.Environment.MachineName
		/// <summary>
		/// LogLevel value cast to int, 0 being most severe.
		/// </summary>
		public int level;               // Nivel de traza del mensaje
		/// <summary>
		/// Line number as invariant-culture text, e.g. "42"; "0" without symbols.
		/// </summary>
		public string line;             // Línea en la que ocurre la traza
		public string short_message;    //Mensaje breve, en la api de Unity establecemos el máximo a 250
		public DateTime timestamp;      // Momento en el que se produce la traza -> DateTime.Now
		public string full_info;        // Variable que recoge la información acerca del código que origina el mensaje
		public string version;			// Versión del log GELF
		public string uuid;				// UUID del usuario que produce la traza

		public GrayLogMessage()
		{
		}
	}
}

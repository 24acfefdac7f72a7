/*
 * Writes an object to a file and reads one back using .NET binary serialization. Each call opens
 * its own stream and closes it in a finally block, whether the call succeeds or throws.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace YourBeatingHeart.Main.Helper
{
	public class SerializationHelper
	{
		public static bool SerializeObject(string filename, ISerializable objectToSerialize)
		{
			Stream stream = null;
			try
			{
				// FileMode.Create replaces an existing file or creates a new one.
				stream = File.Open(filename, FileMode.Create);
				var bFormatter = new BinaryFormatter();
				bFormatter.Serialize(stream, objectToSerialize);
				return true;
			}
			catch (IOException e)
			{
				// Only I/O errors are caught here. In debug builds they are rethrown; otherwise
				// control falls through to return false.
				if (Constants.DEBUG)
					throw e;
			}
			finally
			{
				// Errors while closing are swallowed so they cannot replace the result or the
				// exception already in flight.
				try
				{
					if (stream != null)
						stream.Close();
				}
				catch
				{ }
			}
			return false;
		}


		public static ISerializable DeserializeObject(string filename)
		{
			Stream stream = null;
			try
			{
				stream = File.Open(filename, FileMode.Open);
				var bFormatter = new BinaryFormatter();
				return (ISerializable)bFormatter.Deserialize(stream);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				try
				{
					if (stream != null)
						stream.Close();
				}
				catch
				{ }
			}
		}
	}
}

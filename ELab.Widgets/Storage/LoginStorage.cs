using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace ELab.Widgets.Storage
{
    /// <summary>
    /// Keeps one object of type T as JSON in a file of that name in the user's data folder
    /// (%AppData%\ELab); a rooted file name is used as it is.
    /// </summary>
    public class LoginStorage<T>
    {
        private readonly string path;

        public LoginStorage(string fileName)
        {
            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ELab", fileName);
        }

        /// <summary>
        /// What was last put, or default when nothing was.
        /// </summary>
        public T Get()
        {
            if (!File.Exists(path))
                return default;
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8));
        }

        public void Put(T data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(data), Encoding.UTF8);
        }
    }
}

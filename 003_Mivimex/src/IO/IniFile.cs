using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.IO;

namespace Mivimex.IO
{
    /// <summary>
    /// Clase para leer o crear archivos de configuración
    /// personalizados o tipo INI.
    /// </summary>
    public class IniFile : NameObjectCollectionBase
    {
        /// <summary>
        /// Nombre del archivo.
        /// </summary>
        private string mstrFileName;
        /// <summary>
        /// The system ANSI code page. It is used for both loading and saving and is never changed
        /// here.
        /// </summary>
        private Encoding _encoding = Encoding.Default;

        /// <summary>
        /// Constructor vacio
        /// </summary>
        public IniFile()
            : base()
        {
        }
        /// <summary>
        /// Constructor apuntando a una stream existente
        /// </summary>
        /// <param name="objStream">Stream existente</param>
        public IniFile(Stream objStream)
            : base()
        {
            // Load rewinds the stream, so the stream must be seekable. It also closes the stream
            // when done.
            Load(objStream);
        }
        /// <summary>
        /// Constructor apuntando a un archivo especifico
        /// </summary>
        /// <param name="strFileName">Ruta y nombre del archivo</param>
        public IniFile(string strFileName)
            : base()
        {
            // Loads the file if it exists. Otherwise the collection stays empty, and Save will
            // create the file.
            FileName = strFileName;
        }
        /// <summary>
        /// Define el indexador del objeto
        /// </summary>
        /// <param name="strApp">Sección</param>
        /// <param name="intIndex">Indice</param>
        /// <returns></returns>
        public string this[string strApp, int intIndex]
        {
            get
            {
                return GetValue(strApp, intIndex);
            }
        }
        /// <summary>
        /// Define el indexador del objeto
        /// </summary>
        /// <param name="strApp">Sección</param>
        /// <param name="strKey">Llave</param>
        /// <returns></returns>
        public string this[string strApp, string strKey]
        {
            get
            {
                return GetValue(strApp, strKey);
            }
            // Assigning null removes the key.
            set
            {
                SetValue(strApp, strKey, value);
            }
        }
        /// <summary>
        /// Regresa un enumerado IEnum que contiene la colección
        /// de aplicaciones
        /// </summary>
        /// <returns>Colección de aplicaciones</returns>
        public IEnumerable GetEnumerator()
        {
            // Yields the section names in the order they were added.
            foreach (string strApp in BaseGetAllKeys())
                yield return strApp;
        }
        /// <summary>
        /// Regresa un enumerado IEnumerable que contiene la colección
        /// de llaves de una aplicación específica
        /// </summary>
        /// <param name="strSec">Aplicación</param>
        /// <returns>IEnumerable</returns>
        public IEnumerable GetEnumerator(string strSec)
        {
            NameValueCollection objAppKeys = GetKeys(strSec);
            // An unknown section yields nothing.
            if (objAppKeys != null)
                foreach (string strKey in objAppKeys.AllKeys)
                    yield return strKey;
        }
        /// <summary>
        /// Verifica la existencia de una aplicación
        /// </summary>
        /// <param name="strSec">Aplicación</param>
        /// <returns>
        /// True.- si se encontró la aplicación. False.- Si no se encontró
        /// </returns>
        public bool Contains(string strSec)
        {
            // An empty name returns false without a lookup.
            if (string.IsNullOrEmpty(strSec))
            {
                return false;
            }
            return (BaseGet(strSec) != null);
        }
        /// <summary>
        /// Determina si exíste un llave dentro de una aplicación
        /// </summary>
        /// <param name="strSec">Aplicación</param>
        /// <param name="strKey">LLave</param>
        /// <returns>True.- Si existe la llave. False.- Si no se encontró la llave</returns>
        public bool Contains(string strSec, string strKey)
        {
            if (string.IsNullOrEmpty(strSec))
            {
                return false;
            }
            else if (string.IsNullOrEmpty(strKey))
            {
                return false;
            }
            NameValueCollection objAppKeys = GetKeys(strSec);
            if (objAppKeys == null)
            {
                return false;
            }
            // A key holding null counts as absent. Loaded keys always hold at least "".
            return (objAppKeys.Get(strKey) != null);
        }
        /// <summary>
        /// Elimina una aplicacion del archivo
        /// </summary>
        /// <param name="strSec">Aplicación</param>
        public void Delete(string strSec)
        {
            if (Contains(strSec))
            {
                BaseRemove(strSec);
            }
        }
        /// <summary>
        /// Elimina la llave de la aplicación
        /// </summary>
        /// <param name="strSec">Aplicación</param>
        /// <param name="strKey">Llave</param>
        public void Delete(string strSec, string strKey)
        {
            NameValueCollection objAppKeys = GetKeys(strSec);
            if (objAppKeys != null)
            {
                // The key is used as given, without trimming. Removing a missing key does nothing.
                objAppKeys.Remove(strKey);
            }
        }
        /// <summary>
        /// Permite especificar el archivo a cargar o
        /// Carga el archivo
        /// </summary>
        public string FileName
        {
            set
            {
                // A null value throws on Trim. If the file does not exist, the sections already
                // loaded are kept, so Save writes them under the new name.
                mstrFileName = value.Trim();
                if (File.Exists(mstrFileName))
                    Load(new FileStream(mstrFileName, FileMode.Open, FileAccess.Read));
            }
            get
            {
                return mstrFileName;
            }
        }
        /// <summary>
        /// Obtiene todo el contenido del INI
        /// </summary>
        /// <returns>Contenido del archivo INI</returns>
        public string GetContent()
        {
            // Sections are separated by one blank line, with none before the first or after the
            // last. For example, A(x=1) and B(y=2) give "[A]\r\nx=1\r\n\r\n[B]\r\ny=2\r\n".
            bool b = true;
            var builder = new StringBuilder();
            foreach (string strSec in BaseGetAllKeys())
            {
                if (!b)
                {
                    builder.Append("\r\n");
                }
                builder.Append(string.Format("[{0}]\r\n", strSec));
                NameValueCollection objAppKeys = GetKeys(strSec);
                // Every key is written as "key=value". A loaded line without '=' therefore comes
                // back as "line=".
                foreach (string strKey in objAppKeys.AllKeys)
                {
                    builder.Append(string.Format("{0}={1}\r\n",
                        strKey, objAppKeys[strKey]));
                }
                b = false;
            }
            return builder.ToString();
        }
        /// <summary>
        /// Obtiene todo el contenido de una aplicación
        /// </summary>
        /// <returns>contenido de la aplicación</returns>
        public string GetContent(string strSec)
        {
            // Returns null for an unknown section, while GetCount returns 0.
            NameValueCollection objAppKeys = GetKeys(strSec);
            if (objAppKeys == null)
            {
                return null;
            }
            var builder = new StringBuilder();
            builder.Append(string.Format("[{0}]\r\n", strSec));
            foreach (string strKey in objAppKeys.AllKeys)
            {
                builder.Append(string.Format("{0}={1}\r\n",
                    strKey, objAppKeys[strKey]));
            }
            return builder.ToString();
        }
        /// <summary>
        /// Regresa el número de llaves de una aplicación
        /// </summary>
        /// <returns>Número de llaves</returns>
        public int GetCount(string strSec)
        {
            // A null section throws here.
            strSec = strSec.Trim();
            NameValueCollection objApps = GetKeys(strSec);
            if (objApps != null)
            {
                return objApps.Count;
            }
            return 0;
        }
        /// <summary>
        /// Obtiene una aplicación al luagr de la posición indicada
        /// </summary>
        /// <param name="intIndex">Posición de la aplicación</param>
        /// <returns>Nombre de la aplicación</returns>
        public string GetKey(int intIndex)
        {
            // An out-of-range index gives null instead of an exception.
            try
            {
                return BaseGetKey(intIndex);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Obtiene una llave por su posición dentro de la aplicación
        /// </summary>
        /// <param name="strSec">Aplicación</param>
        /// <param name="intIndex">Posición</param>
        /// <returns>Nombre de la llave</returns>
        public string GetKey(string strSec, int intIndex)
        {
            // An unknown section and an out-of-range index both give null.
            try
            {
                var keys = GetKeys(strSec);
                if (keys == null)
                {
                    return null;
                }
                return keys.GetKey(intIndex);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Obtiene la colección de llaves de una aplicación
        /// </summary>
        private NameValueCollection GetKeys(string strSec)
        {
            // Each section is a NameValueCollection stored under its name. Both collections use
            // case-insensitive keys by default, so "[Main]" and "[MAIN]" are the same section.
            return (NameValueCollection)BaseGet(strSec);
        }
        /// <summary>
        /// Obtiene un valor por posición
        /// </summary>
        /// <param name="strSec">Aplicación</param>
        /// <param name="intIndex">Posición</param>
        /// <returns>Valor</returns>
        private string GetValue(string strSec, int intIndex)
        {
            // A null section throws on Trim. An out-of-range index gives null.
            strSec = strSec.Trim();
            NameValueCollection objAppKeys = GetKeys(strSec);
            if (objAppKeys == null)
            {
                return null;
            }
            try
            {
                return objAppKeys[intIndex];
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Obtiene un valor por nombre de llave y aplicación
        /// </summary>
        /// <param name="strSec">Aplicacion</param>
        /// <param name="strKey">Llave</param>
        /// <returns>Valor</returns>
        private string GetValue(string strSec, string strKey)
        {
            strSec = strSec.Trim();
            NameValueCollection objAppKeys = GetKeys(strSec);
            if (objAppKeys == null)
            {
                return null;
            }
            // Trimmed to match the trimmed names stored by SetValue. A missing key gives null.
            strKey = strKey.Trim();
            return objAppKeys[strKey];
        }
        /// <summary>
        /// Indica si el archivo es de sólo lectura
        /// </summary>
        /// <param name="strFileName">Ruta y nombre del archivo</param>
        /// <returns>
        /// True.- Si el archivo es sólo lectura. False.- Si el archivo no es
        /// sólo lectura
        /// </returns>
        private bool IsReadOnlyFile(string strFileName)
        {
            try
            {
                var objFI = new FileInfo(strFileName);
                // Any failure reading the attributes counts as writable, so Save goes on to open
                // the file.
                return ((objFI.Attributes & FileAttributes.ReadOnly)
                    == FileAttributes.ReadOnly);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Carga un archivo existente
        /// </summary>
        /// <param name="objStream">Stream con el contenido del archivo</param>
        private void Load(Stream objStream)
        {
            // Loading replaces the current contents instead of merging into them.
            BaseClear();
            var objSR = new StreamReader(objStream, _encoding);
            try
            {
                string line = null;
                string strSec = null;
                // Reads from the beginning regardless of where the caller left the stream. A
                // non-seekable stream throws here.
                objStream.Position = 0;
                while ((line = objSR.ReadLine()) != null)
                {
                    // Indentation is ignored and blank lines are skipped. There is no comment
                    // syntax, so every other line becomes a key.
                    line = line.Trim();
                    if (line != "")
                    {
                        if ((line.StartsWith("[")) && line.EndsWith("]"))
                        {
                            // "[ ]" yields an empty section name. Keys under it, and keys before
                            // the first header, are dropped by SetValue.
                            strSec = line.Substring(1, line.Length - 2).Trim();
                        }
                        else
                        {
                            string strKey;
                            string strValue;
                            // The split happens at the first '=', so values may contain '='. For
                            // example, "a = b=c" gives key "a" and value "b=c".
                            int pos = line.IndexOf('=');
                            if (pos == -1)
                            {
                                strKey = line;
                                strValue = "";
                            }
                            else
                            {
                                strKey = line.Substring(0, pos).Trim();
                                strValue = line.Substring(pos + 1).Trim();
                            }
                            // A duplicate key within a section overwrites the earlier value.
                            SetValue(strSec, strKey, strValue);
                        }
                    }
                }
            }
            finally
            {
                // Closing the reader also closes the underlying stream, including one supplied by
                // the caller.
                objSR.Close();
            }
        }
        /// <summary>
        /// Guarda los cambios al mismo archivo del que se obtuvo
        /// la información
        /// </summary>
        public void Save()
        {
            // With no FileName set, nothing is written.
            Save(mstrFileName);
        }
        /// <summary>
        /// Guarda el contenido a otro archivo manteniedo la
        /// configuración original
        /// </summary>
        /// <param name="strFileName">Ruta y nombre del archivo</param> 
        public void Save(string strFileName)
        {
            // A missing name or a read-only file returns silently, so the caller cannot tell that
            // nothing was saved.
            if (string.IsNullOrEmpty(strFileName))
            {
                return;
            }
            else if (File.Exists(strFileName) && IsReadOnlyFile(strFileName))
            {
                return;
            }
            // Overwrites the whole file.
            var objSV = new StreamWriter(strFileName, false, _encoding);
            objSV.Write(GetContent());
            objSV.Flush();
            objSV.Close();
        }
        /// <summary>
        /// Guarda el contenido a un Stream
        /// </summary>
        /// <param name="objStream">Stream</param> 
        public void Save(Stream objStream)
        {
            // Only flushed, not closed, so the caller's stream stays open.
            var objSV = new StreamWriter(objStream, _encoding);
            objSV.Write(GetContent());
            objSV.Flush();
        }
        /// <summary>
        /// Almacena un valor por nombre de aplicación y llave
        /// </summary>
        /// <param name="strSec">Aplicación</param>
        /// <param name="strKey">Lalve</param>
        /// <param name="strValue">Valor</param>
        private void SetValue(string strSec, string strKey, string strValue)
        {
            // A null section becomes "" and is ignored. This is how Load drops keys that come
            // before any header. A null key throws.
            strSec = (strSec ?? "").Trim();
            strKey = strKey.Trim();
            if (string.IsNullOrEmpty(strSec))
            {
                return;
            }
            else if (string.IsNullOrEmpty(strKey))
            {
                return;
            }
            NameValueCollection objAppKeys = GetKeys(strSec);
            // The section is created before the null check, so deleting from a missing section
            // leaves an empty "[section]" behind.
            if (objAppKeys == null)
            {
                objAppKeys = new NameValueCollection();
                BaseAdd(strSec, objAppKeys);
            }
            if (strValue == null)
            {
                Delete(strSec, strKey);
                return;
            }
            // Values are stored trimmed, so leading and trailing spaces never survive.
            objAppKeys[strKey] = strValue.Trim();
        }
    }
}

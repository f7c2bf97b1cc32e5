// Part of the Android stand-in: the content resolver; the device's files are its only content (file URIs, whose _data column is the path).
using System;
using System.Linq;
using Android.Database;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver()
        {
        }

        /// <summary>One row for a file URI, with the requested columns (_data is the file's path); null for any other URI, which no provider answers.</summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (uri.Scheme != "file" || uri.Path == null)
                return null;
            return new Cursor(projection, projection.Select(c => c == Android.Provider.MediaStore.MediaColumns.Data ? uri.Path : null).ToArray());
        }

        private class Cursor : Java.Lang.Object, ICursor
        {
            private readonly string[] _columns;
            private readonly string[] _row;
            private int _position = -1;

            public Cursor(string[] columns, string[] row)
            {
                _columns = columns;
                _row = row;
            }

            public bool MoveToFirst()
            {
                _position = 0;
                return true;
            }

            public int GetColumnIndexOrThrow(string columnName)
            {
                var index = Array.IndexOf(_columns, columnName);
                if (index < 0)
                    throw new ArgumentException("column '" + columnName + "' does not exist");
                return index;
            }

            public string GetString(int columnIndex)
            {
                if (_position != 0)
                    throw new InvalidOperationException("CursorIndexOutOfBoundsException: Index " + _position + " requested, with a size of 1");
                return _row[columnIndex];
            }

            public void Dispose()
            {
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
    }
}

/*
 * Lets a data reader be walked with foreach. Each MoveNext calls Read on the one shared reader,
 * and Current returns that same reader, so every step sees the next row's columns through one
 * object.
 */
namespace App.Internal {
    using System.Collections;
    using System.Data;

    /// <summary>
    ///   Enumerates the rows of a data reader.
    /// </summary>
    internal class DataReaderEnumerable : IEnumerable {
        private IDataReader _reader;

        public DataReaderEnumerable(IDataReader reader) {
            _reader = reader;
        }

        public IEnumerator GetEnumerator() {
            return new DataReaderEnumerator(this);
        }

        private class DataReaderEnumerator : IEnumerator {
            private DataReaderEnumerable _owner;

            public DataReaderEnumerator(DataReaderEnumerable owner) {
                _owner = owner;
            }

            /// <summary>
            /// Reset does nothing, so a reader that has already been read is not rewound.
            /// </summary>
            public void Reset() {
            }

            public object Current {
                get { return _owner._reader; }
            }

            public bool MoveNext() {
                return _owner._reader.Read();
            }
        }
    }
}

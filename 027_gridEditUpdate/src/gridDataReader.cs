/*
 * Wraps a SqlDataReader so its typed getters return defaults for NULL columns instead of throwing:
 * an empty string, 0, 0.0, or a fixed sentinel DateTime. The reader property must be set before
 * any other member is used.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace gridEditUpdate
{
  /*
   * Need to not barf when data is null
   */
  public class gridDataReader
  {
    private SqlDataReader _reader;
    public SqlDataReader reader
    {
      get
      {
        return _reader;
      }
      set
      {
        _reader = value;
      }
    }

    /// <summary>
    /// Advances the wrapped reader; NULL handling applies only to the getters below.
    /// </summary>
    public bool Read()
    {
      return _reader.Read();
    }

    public bool IsDBNull(int ndx)
    {
      return reader.IsDBNull(ndx);
    }

    public int GetOrdinal(string colLabel)
    {
      return reader.GetOrdinal(colLabel);
    }

    public string GetString(int ndx)
    {
      string retv;
      // A NULL column becomes an empty string, so callers cannot tell NULL apart from a stored
      // empty string.
      if (reader.IsDBNull(ndx))
      {
        retv = string.Empty;
      }
      else
      {
        retv = reader.GetString(ndx);
      }

      return retv;
    }

    public int GetInt32(int ndx)
    {
      int retv;
      if (reader.IsDBNull(ndx))
      {
        retv = 0;
      }
      else
      {
        retv = reader.GetInt32(ndx);
      }

      return retv;
    }

    public double GetDouble(int ndx)
    {
      double retv;
      if (reader.IsDBNull(ndx))
      {
        retv = 0.0;
      }
      else
      {
        retv = reader.GetDouble(ndx);
      }

      return retv;
    }

    public DateTime GetDateTime(int ndx)
    {
      DateTime retv;
      if (reader.IsDBNull(ndx))
      {
        // This fixed value is the NULL marker, so callers must compare against it to detect a
        // missing date.
        retv = new DateTime(1799, 12, 31);
      }
      else
      {
        retv = reader.GetDateTime(ndx);
      }

      return retv;
    }

  }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace EvdaFen.Net.Datamodel {
  /// <summary>
  /// The rows of a find answer. The server sends {"header": [columns], "rows": [[values]]};
  /// a list of objects is read as well.
  /// </summary>
  public class DataMatrix:List<DataMatrix.Row> {
    public class Row {
      private Hashtable values = new Hashtable();

      public Row() {}

      public void SetValue(string column, object value) {
        values[column] = value;
      }

      public object GetValue(string column) {
        return values[column];
      }

      public bool HasColumn(string column) {
        return values.ContainsKey(column);
      }

      /// <summary>
      /// Null for a missing column or a null value; numbers are written without exponent.
      /// </summary>
      public string GetValueAsString(string column) {
        object value = values[column];
        if (value == null) {
          return null;
        }
        if (value is double) {
          return ((double)value).ToString("0.###############", CultureInfo.InvariantCulture);
        }
        if (value is bool) {
          return (bool)value ? "1" : "0";
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture);
      }

      /// <summary>
      /// 0 for a missing, null or non-numeric value; a fraction is cut off.
      /// </summary>
      public int GetValueAsInt(string column) {
        return (int)GetValueAsDouble(column);
      }

      public float GetValueAsFloat(string column) {
        return (float)GetValueAsDouble(column);
      }

      private double GetValueAsDouble(string column) {
        object value = values[column];
        if (value == null) {
          return 0;
        }
        if (value is bool) {
          return (bool)value ? 1 : 0;
        }
        if (value is string) {
          double d;
          return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }
        if (value is IConvertible) {
          return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
        return 0;
      }
    }

    private List<string> header = new List<string>();

    public DataMatrix() {}

    public List<string> Header {
      get { return header; }
    }

    /// <summary>
    /// Builds rows of rowType (a DataMatrix.Row with a public parameterless constructor) from
    /// the answer's data. Columns not named by the answer come from defaultHeader.
    /// </summary>
    public static DataMatrix FromData(object data, Type rowType, IList<string> defaultHeader) {
      DataMatrix matrix = new DataMatrix();
      Hashtable table = data as Hashtable;
      ArrayList rows = table != null ? table["rows"] as ArrayList : data as ArrayList;
      ArrayList columns = table != null ? table["header"] as ArrayList : null;

      if (columns != null) {
        foreach (object c in columns) {
          matrix.header.Add(Convert.ToString(c, CultureInfo.InvariantCulture));
        }
      } else if (defaultHeader != null) {
        matrix.header.AddRange(defaultHeader);
      }

      if (rows == null) {
        return matrix;
      }
      foreach (object r in rows) {
        Row row = (Row)Activator.CreateInstance(rowType);
        ArrayList cells = r as ArrayList;
        Hashtable named = r as Hashtable;
        if (cells != null) {
          for (int i = 0; i < cells.Count && i < matrix.header.Count; i++) {
            row.SetValue(matrix.header[i], cells[i]);
          }
        } else if (named != null) {
          foreach (DictionaryEntry e in named) {
            row.SetValue(e.Key.ToString(), e.Value);
          }
        }
        matrix.Add(row);
      }
      return matrix;
    }
  }
}

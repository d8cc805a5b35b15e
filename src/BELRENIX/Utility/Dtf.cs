/*
 * Reads a delimited text file row by row through awkLite, skipping blank lines, and returns fields
 * by 1-based column number or, when the file starts with a header row, by header name. The header
 * row is consumed in the constructor, so the first Next call yields the first data row. The
 * getters return "" or 0 instead of throwing when no row is loaded or the column is out of range.
 */
using System;
using System.Collections.Generic;

namespace BELRENIX.Utility
{
   public class Dtf
   {
      protected awkLite _awk = null;
      protected awkRow  _row = new awkRow();
      protected bool _bHdrs = false;
      protected bool _bRowAvailable = false;
      protected string _empty = "";

      /// <summary>
      /// Maps upper-cased header names to 1-based column numbers; a repeated header name keeps the
      /// later column.
      /// </summary>
      protected Dictionary<string,int> _colSubs = new Dictionary<string,int>();

      public Dtf(string filename, char delimiter, bool bIncludesHdrs)
      {
         _awk = new awkLite(filename, delimiter);
         if (bIncludesHdrs) _initHdrs();
      }

      public Dtf(string filename, char delimiter, bool bIncludesHdrs, System.Text.Encoding encoding)
      {
         _awk = new awkLite(filename, delimiter, encoding);
         if (bIncludesHdrs) _initHdrs();
      }

      private void _initHdrs()
      {
         _bHdrs = true;
         if (Next())
         {
            for (int i=0; i < _row.flds; i++)
            {
               _colSubs[_row.nodes[i].ToUpper()] = i + 1;
            }
         }
      }

      public bool Next()
      {
         _bRowAvailable = false;
         if (_awk != null)
         {
            // Loops past blank lines; returns false at end of file or after Close, and the getters
            // then return their defaults.
            while(_awk.Next(_row) >= 0)
            {
               if (!_row.isBlank) 
               {
                  _bRowAvailable = true;
                  break;
               }
            }
         }
         return _bRowAvailable;
      }

      public void Close()
      {
         if (_awk != null) _awk.Close();
         _awk = null;
      }

      public string getString(int col)
      {
         if (!_bRowAvailable) return _empty;
         if (_row.isBlank || _row.flds < col || col < 1) return _empty;

         return _row.nodes[col - 1];         
      }

      public int getInt(int col)
      {
         if (!_bRowAvailable) return 0;
         if (_row.isBlank || _row.flds < col || col < 1) return 0;

         try
         {
            // A field that is not a valid integer is caught below and read as 0.
            return Convert.ToInt32(_row.nodes[col - 1]);
         }
         catch
         {
            return 0;
         }
      }

      public string getString(string hdr)
      {
         return getString(Col(hdr));
      }

      public int getInt(string hdr)
      {
         return getInt(Col(hdr));
      }

      /// <summary>
      /// Name lookup is case-insensitive; -1 for a file without headers or an unknown name, which
      /// the getters treat as out of range and answer with "" or 0.
      /// </summary>
      public int Col(string hdr)
      {
         if (!_bHdrs) return -1;

         if (_colSubs.ContainsKey(hdr.ToUpper()))
         {
            return _colSubs[hdr.ToUpper()];
         }

         return -1;
      }

      public int numFields()
      {
         return _row.flds;
      }
   }
}

using System;
using System.Collections.Generic;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels.Classes
{
  /// <summary>
  /// Fills one new T from a pasted row by walking a sequence of property names, one cell per
  /// property. Subclasses supply matching, assignment and construction.
  /// </summary>
  public abstract class ClipboardExcelMapper<T> where T : class, IParseResult
  {
    protected abstract bool GetPropertyMatch(string propertyName, string cell);

    protected abstract void SetPropertyValue(string propertyName, string cell, T mappingObject);

    protected abstract T CreateNewObject();

    public List<List<string>> PropertySequences
    {
      get;
      set;
    }

    public T MapSegmentRow(List<string> row, string pasteStartField)
    {
      if (pasteStartField == null)
        throw new ArgumentNullException(nameof(pasteStartField));

      // With no sequences configured, a blank object comes back without ParseError being set.
      if (PropertySequences == null || PropertySequences.Count == 0)
        return CreateNewObject();

      var newObject = CreateNewObject();

      // First, find the sequence that the table matches. We'll
      // mark it as an error if it doesn't match any of them.
      var sequence = GetMatchingSequence(row, pasteStartField);
      if (sequence == null)
      {
        newObject.ParseError = true;
        return newObject;
      }

      // If the paste started on something other than the first cell, the
      // properties need to be offset by that cell. The GetNextProperty method
      // will take care of this, starting with the right property if pasteStartField
      // is something other than the first property in the sequence.
      var nextPropertyName = pasteStartField;

      foreach (var cell in row)
      {
        // Once the sequence runs out, the property name is null and the remaining cells are
        // ignored.
        if (!string.IsNullOrEmpty(nextPropertyName))
        {
          if (!string.IsNullOrWhiteSpace(cell))
          {
            SetPropertyValue(nextPropertyName, cell, newObject);
          }

          // We move on to the next property even if the cell is blank, because
          // some properties don't exist in the table
          nextPropertyName = GetNextProperty(nextPropertyName, sequence);
        }
      }
      return newObject;
    }

    private string GetNextProperty(string currentProperty, IList<string> propertySequence)
    {
      if (propertySequence == null || propertySequence.Count == 0 || string.IsNullOrWhiteSpace(currentProperty))
        return null;

      // A name not found in the sequence gives -1, so the walk restarts at its first property.
      // With duplicate names, the first occurrence decides the next one.
      var currentIndex = propertySequence.IndexOf(currentProperty);

      // The last property yields null, which ends the walk.
      return currentIndex != (propertySequence.Count - 1) ? propertySequence[currentIndex + 1] : null;
    }

    // Find the sequence that the pasted information matches. If nothing matches, 
    // return null (and the caller will mark it as an error). The startProperty parameter
    // is used if the user is pasting part of a table - for example, if they select one cell to
    // paste at, and the data to be pasted begins with something that is not the first property
    // in the sequence, we start looking for a match at the front end of the sequence and translate
    // this over when we actually do the conversion.
    private IList<string> GetMatchingSequence(List<string> row, string startProperty)
    {
      foreach (var sequence in PropertySequences)
      {
        var itMatches = true;
        // Cells past the end of the sequence reach GetPropertyMatch with a null property name, so
        // implementations must accept null.
        var nextPropertyName = startProperty;

        foreach (var cell in row)
        {
          // Blank cells always count as matching, so an all-blank row matches the first sequence.
          if (!string.IsNullOrWhiteSpace(cell) &&
              !GetPropertyMatch(nextPropertyName, cell))
          {
            itMatches = false;
          }
          nextPropertyName = GetNextProperty(nextPropertyName, sequence);
        }

        // The first matching sequence wins, so the order of PropertySequences sets priority.
        if (itMatches)
          return sequence;
      }
      return null;
    }
  }
}

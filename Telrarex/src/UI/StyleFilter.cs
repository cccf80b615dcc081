/*
 * Filters text by a trimmed, case-sensitive substring; a null or empty filter matches everything,
 * while null text never matches a set filter.
 */
using System;
using System.Windows.Forms;
using Telrarex.Styles;

namespace Telrarex.UI
{
  [Serializable]
  class StyleFilter
  {
    private string m_matchText;
    public string MatchText
    {
      get { return m_matchText; }
      set
      {
        if(value != null)
          m_matchText = value.Trim();
        else
          m_matchText = null;
      }
    }

    public bool IsMatched(string text)
    {
      if(String.IsNullOrEmpty(m_matchText))
        return true;
      if(text == null)
        return false;
      // Ordinal comparison: filter "Dim" matches "MyDim1" but not "mydim".
      if(text.Contains(m_matchText))
        return true;
      return false;
    }
  }
}

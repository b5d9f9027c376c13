namespace UpdatePackage
{
   using System;
   using System.Windows.Forms;

   /// <summary>Shows the wait cursor while an instance lives; Dispose restores the cursor shown before.</summary>
   public class HourglassCursor : IDisposable
   {
      private Cursor m_PreviousCursor;

      /// <summary>Switches to the wait cursor.</summary>
      public HourglassCursor()
      {
         m_PreviousCursor = Cursor.Current;
         Cursor.Current = Cursors.WaitCursor;
      }

      /// <summary>Restores the cursor that was shown before.</summary>
      public void Dispose()
      {
         Cursor.Current = m_PreviousCursor;
      }
   }
}

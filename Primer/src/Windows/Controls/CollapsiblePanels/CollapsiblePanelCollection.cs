using System;
using System.Collections;

namespace Primer.Windows.Controls.CollapsiblePanels
{
    public class CollapsiblePanelCollection : CollectionBase
    {
        public CollapsiblePanelCollection()
        {
        }

        public void Add(CollapsiblePanel panel)
        {
             List.Add(panel);
        }

        /// <summary>
        /// Only 0 through Count - 1 is accepted. With Count 3, index 3 throws.
        /// </summary>
        public void Remove( int index )
        {
            // Check to see if there is a panel at the supplied index.
            if ( index > Count - 1 || index < 0 )
            {
                // If no panel exists at the supplied index, throw an exception.
                throw new System.IndexOutOfRangeException( "The supplied index is out of range" );
            }
            else
            {
                // If a panel exists at the supplied index, remove it.
                List.RemoveAt( index );
            }
        }

        /// <summary>
        /// Uses the same range rule as Remove, so on an empty collection every index throws. The
        /// cast relies on the List holding only panels added through Add and Insert.
        /// </summary>
        public CollapsiblePanel Item( Int32 index )
        {
            // Check to see if there is a panel at the supplied index.
            if ( index > Count - 1 || index < 0 )
            {
                // If no panel exists at the supplied index, throw an exception.
                throw new System.IndexOutOfRangeException( "The supplied index is out of range" );
            }

            // The appropriate item is retrieved from the List object and 
            // explicitly cast to the CollapsiblePanel type, then returned to the 
            // caller.
            return ( CollapsiblePanel )List[ index ];
        }

        /// <summary>
        /// Unlike Remove and Item, this has no range check of its own. An index equal to Count
        /// appends the panel, so 0 is valid on an empty collection.
        /// </summary>
        public void Insert( int index, CollapsiblePanel panel)
        {
            // Insert the CollapsiblePanel in the List
            List.Insert( index, panel );
        }

        public new void CopyTo(Array array, int index)
        {

            // This method calls the List.CopyTo method
            List.CopyTo( array, index );

        }

        /// <summary>
        /// Returns -1 when the panel is not in the collection.
        /// </summary>
        public Int32 IndexOf( CollapsiblePanel panel)
        {

            // This method calls the List.IndexOf method
            return List.IndexOf( panel );

        }
    }
}

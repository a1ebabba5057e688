/*
 * Saves and restores a form's window bounds together with the splitter position of each named
 * SplitContainer in its control tree. Distances are kept in a dictionary keyed by control name and
 * exposed for storage as an array of pairs. Unnamed controls are skipped because they could not be
 * matched on restore.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QuaveZa.Collections;

namespace QuaveZa.Forms.ConfigClasses
{
    public class FormLayout : ValueClassBase
    {
        public FormBounds Bounds = new FormBounds();

        [ValueMember( false )]
        private Dictionary<string, int> splitterDistances = new Dictionary<string, int>();



        public void Save( Form form )
        {
            Bounds.Save( form );
            // Clearing first makes the stored set hold only the containers present at this save.
            splitterDistances.Clear();
            foreach( var control in GetNamedControls( form ) )
            {
                if( control is SplitContainer )
                {
                    var splitContainer = (SplitContainer)control;
                    // If two SplitContainers share a name, the later one's distance is kept.
                    splitterDistances[control.Name] = splitContainer.SplitterDistance;
                }
            }
        }

        public void Restore( Form form )
        {
            // Bounds are restored first, so splitter distances are applied to the form at its
            // restored size.
            Bounds.Restore( form );
            foreach( var control in GetNamedControls( form ) )
            {
                if( control is SplitContainer )
                {
                    var splitContainer = (SplitContainer)control;
                    int distance;
                    // Containers with no saved entry keep their current distance.
                    if( splitterDistances.TryGetValue( control.Name, out distance ) )
                        splitContainer.SplitterDistance = distance;
                }
            }
        }



        [ValueMember]
        public ValuePair<string, int>[] SplitterDistances
        {
            get { return splitterDistances.ToValuePairs(); }
            set
            {
                // A null array becomes an empty dictionary instead of leaving the field null.
                if( value == null ) value = EmptyArray<ValuePair<string, int>>.Instance;
                this.splitterDistances = value.ToDictionary();
            }
        }



        private IEnumerable<Control> GetControls( Control root )
        {
            var stack = new Stack<Control>();
            stack.Push( root );
            while( stack.Count != 0 )
            {
                var current = stack.Pop();
                yield return current;
                // Walks depth-first with an explicit stack: the root comes first, and because
                // children are pushed in order, each parent's children are visited in reverse.
                foreach( var control in current.Controls ) stack.Push( (Control)control );
            }
        }

        private IEnumerable<Control> GetNamedControls( Control root )
        {
            foreach( var item in GetControls( root ) )
            {
                if( item.Name != null && item.Name != string.Empty ) yield return item;
            }
        }
    }
}

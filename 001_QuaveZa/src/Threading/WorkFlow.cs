/*
 * Runs a given collection of tasks as a workflow: Run only enumerates the collection, so the base
 * class takes and awaits each task in order.
 */
using System;
using System.Collections.Generic;

namespace QuaveZa.Threading
{
    public class WorkFlow : WorkFlowBase
    {
        private readonly IEnumerable<IWorkFlowTask> works;

        public WorkFlow(IMainThread main, IEnumerable<IWorkFlowTask> works)
            : base(main)
        {
            if (works == null) throw new ArgumentNullException("works");
            this.works = works;
        }

        protected override IEnumerator<IWorkFlowTask> Run()
        {
            return works.GetEnumerator();
        }
    }
}

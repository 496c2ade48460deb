using System;
using System.Collections.Generic;

namespace Octopus
{
    /// <summary>
    /// An action: a list of steps that run in order on one machine.
    /// </summary>
    public class DeploymentAction : ICloneable
    {
        public enum ActionResult
        {
            NotRun,
            Pass,
            Fail
        }

        public string Name { get; set; }
        public bool IsFixed { get; set; }
        public List<DeploymentStep> ActionSteps { get; set; }
        public ActionResult Result { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}

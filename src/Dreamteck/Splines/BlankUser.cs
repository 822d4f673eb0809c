/*
 * A SplineUser whose overrides only call the base versions, so it acts as a plain SplineUser with
 * an empty Start.
 */
using UnityEngine;

namespace Dreamteck.Splines
{
    public class BlankUser : SplineUser
    {
        void Start()
        {
        }

        protected override void LateRun()
        {
            base.LateRun();
        }

        protected override void Build()
        {
            base.Build();
        }

        protected override void PostBuild()
        {
            base.PostBuild();
        }
    }
}

namespace Torsavex.Licensing
{
    using System;
    using System.IO;
    using App.Licensing;

    /// <summary>
    ///		Checks the validity of a license until a certain date.
    /// </summary>
    public class TrialRestriction : Restriction
    {
        // Fields
        string terms;
        int? days = null;
        int? runInstances = null;
        int? runCount = null;
        int? runCountLeft = null;
        TimeSpan? runTime = null;
        TimeSpan? runTimeLeft = null;

        // Properties

        /// <summary>
        ///		Name of the restriction.
        /// </summary>
        public override string Name
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return "Trial"; }
        }

        /// <summary>
        ///		The number of days this license is valid from the date
        ///		the product is first started.
        /// </summary>
        public int? ExpireDays
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get ExpireDays");
                return this.days;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.days = value; }
        }

        /// <summary>
        ///		Maximum number of instances allowed to start.
        /// </summary>
        public int? RunInstances
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get RunInstances");
                return this.runInstances;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.runInstances = value; }
        }

        /// <summary>
        ///		Number of times the licensed product may be executed.
        /// </summary>
        public int? RunCount
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get RunCount");
                return this.runCount;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.runCount = value; }
        }

        /// <summary>
        ///		Number of times the licensed product may still be executed.
        /// </summary>
        public int? RunCountLeft
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get RunCountLeft");
                return this.runCountLeft;
            }
        }

        /// <summary>
        ///		Amount of time the licensed product may run.
        /// </summary>
        public TimeSpan? RunTime
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get RunTime");
                return this.runTime;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.runTime = value; }
        }

        /// <summary>
        ///		Terms of the trial.
        /// </summary>
        public string Terms
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get Terms");
                return this.terms;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.terms = value; }
        }

        /// <summary>
        ///		Returns the amount of time left until the license expires.
        /// </summary>
        public TimeSpan? TimeLeft
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                this.Notify(Name, "Get TimeLeft");
                return this.runTimeLeft;
            }
        }


        // Methods

        /// <summary>
        ///		Checks the restriction.
        /// </summary>
        /// <param name="context">
        ///		License context information.
        /// </param>
        /// <param name="type">
        ///		Type.
        /// </param>
        /// <param name="instance">
        ///		Instance.
        /// </param>
        /// <returns>
        ///		Result of the validation.
        /// </returns>
        public override ValidationResult Validate(ILicenseContext context, Type type, object instance)
        {
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            // Check expire date
            DateTime now = DateTime.UtcNow;
            // ExpireDate is compared against UTC time, and the remaining time is seeded here
            // before the trial checks may shorten it.
            if (ExpireDate != null) {
                if (now > ExpireDate.Value) {
                    return ValidationResult.Expired;
                }
                runTimeLeft = ExpireDate.Value - now;
            }

            // The environment service may be null here; each use below checks for that instead of
            // throwing.
            IEnvironmentInformation env = (IEnvironmentInformation)context.GetService(typeof(IEnvironmentInformation));
            // The trial store is opened only when a run count or a day limit is set, so instance
            // and run-time limits work without it.
            if ((this.runCount != null) || (this.days != null))
            {
                try
                {
                    UsageTracker2 store = new UsageTracker2(TrialStore.Open(this, env));

                    // Clock rollback is checked only when settings ask for it and the environment
                    // can report it.
                    if ((context.Settings != null) && context.Settings.CheckSystemTimeRoollback && (env != null) && env.IsSystemClockRollback)
                    {
                        return ValidationResult.Expired;
                    }

                    // Days are counted from the date stored when the trial was first recorded, not
                    // from the current process start.
                    DateTime runDate = store.IssuedAt;

                    // test for days timeout
                    if (this.days != null)
                    {
                        // With days = 30 and an issue date of 1 March, the license expires after
                        // 31 March at the same time of day.
                        DateTime expireDate = runDate.AddDays(this.days.Value);
                        if (now > expireDate)
                        {
                            return ValidationResult.Expired;
                        }

                        TimeSpan expireTime = expireDate - now;
                        // runTimeLeft always keeps the smallest remaining span among the expire
                        // date, the trial days and the run time.
                        if ((this.runTimeLeft == null) || (this.runTimeLeft > expireTime))
                        {
                            this.runTimeLeft = expireTime;
                        }
                    }
                    // test for run-count
                    if (this.runCount != null)
                    {
                        // Expiry happens only when the launch count exceeds the limit, so with
                        // RunCount 5 the fifth launch still passes with 0 left.
                        if (store.LaunchCount > this.runCount.Value)
                        {
                            return ValidationResult.Expired;
                        }
                        this.runCountLeft = this.runCount.Value - store.LaunchCount;
                    }
                }
                catch (IOException)
                {
                    // Only IOException from the store is mapped to Invalid; other exceptions
                    // propagate to the caller.
                    return ValidationResult.Invalid;
                }
            }

            if (this.runInstances != null) {
                // With no environment service the instance limit cannot be checked and is skipped.
                if ((env != null) && (env.InstanceCount > this.runInstances.Value)) {
                    return ValidationResult.Invalid;
                }
            }

            if (this.runTime != null)
            {
                // Run time is measured from the current process start, so it resets on every
                // launch.
                TimeSpan timeRan = now - AssemblyInformation.ProcessStartTime;
                if (timeRan > this.runTime.Value)
                {
                    return ValidationResult.Invalid;
                }

                // With RunTime 2 hours and 30 minutes elapsed, 1.5 hours remain.
                TimeSpan timeLeft = runTime.Value - timeRan;
                if ((this.runTimeLeft == null) || (this.runTimeLeft > timeLeft))
                {
                    this.runTimeLeft = timeLeft;
                }
            }
            return base.Validate(context, type, instance);
        }
    }
}

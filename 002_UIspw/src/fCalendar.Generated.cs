/*
 * Lazily creates and holds the single builder for fCalendar forms, which the base builder class
 * reaches through GetInternalInstance. The instance is made on first access to Instance and reused
 * afterwards.
 */
using UIspw;
using System;
namespace UIspw
{
    public class fCalendarBuilder : Dravator.Framework.Windows.Forms.BuilderTypeWithActiveFormsStack
    {
        #region Attubut Singleton
        static fCalendarBuilder _instance;
        #endregion
        /// <summary>
        /// The constructor is internal, so outside this assembly the builder is only reached
        /// through Instance.
        /// </summary>
        internal fCalendarBuilder(Type t)
            : base(t)
        {
        }
        protected override Dravator.Framework.Windows.Forms.BuilderTypeWithActiveFormsStack GetInternalInstance()
        {
            return _instance;
        }

        #region Singleton
        public static fCalendarBuilder Instance
        {
            get
            {
                // The first access creates the builder bound to typeof(fCalendar).
                if(_instance == null)
                {
                    _instance = new fCalendarBuilder(typeof(fCalendar));
                }
                return _instance;
            }
        }
        #endregion
    }
}

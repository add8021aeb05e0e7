/*
 * Declares a demo part whose attributes export its aspect status as enabled and request security,
 * property-change and logging aspects, with a new instance per import. Aspect-marked members are
 * virtual, and property changes reach subscribers through RaisePropertyChanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;

namespace AspectableTypes
{
    [AspectableMef.AspectsStatusExport(typeof(DemoClass), AreAspectsEnabled = true)]
    [AspectableMef.SecurityAspect]
    [AspectableMef.INPCAspect]
    [AspectableMef.LogAspect(AspectableMef.ContextOperations.Set)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DemoClass : INotifyPropertyChanged
    {
        public DemoClass()
        {
            // Each instance gets its own Guid, set only here because the setter is private.
            Guid = Guid.NewGuid();
        }

        [AspectableMef.INPC]
        public virtual string Name { get; set; }

        public Guid Guid { get; private set; }

        /// <summary>
        /// Holds the construction time until LoggedMethod replaces it.
        /// </summary>
        private DateTime timeLast = DateTime.Now;

        [AspectableMef.Log]
        public virtual void LoggedMethod(DateTime dt)
        {
            timeLast = dt;
        }

        /// <summary>
        /// Two Security attributes stack here, each pairing one privilege with one role.
        /// </summary>
        [AspectableMef.Security(Privilege = "somePriv1", Role = "dealer1")]
        [AspectableMef.Security(Privilege = "somePriv2", Role = "authoriser")]
        public virtual void BadSecurityMethod()
        {
            MessageBox.Show("BadSecurityMethodCommand");
        }

        [AspectableMef.Security(Privilege = "privilege3", Role = "role0")]
        public virtual void GoodSecurityMethod()
        {
            MessageBox.Show("GoodSecurityMethodCommand");
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Skips raising when no handler is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // INotifyPropertyChanged Members
    }
}

/*
 * Runs the aspects on a MEF-composed DemoClass, taking the command-line arguments as the user's
 * roles, which decide whether each secured call passes.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Security.Principal;
using System.Threading;
using AspectableTypes;

Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(""), args);
var demo = AspectableMef.Aspects.Apply(new CompositionContainer(new AssemblyCatalog(typeof(DemoClass).Assembly)).GetExportedValue<DemoClass>());
demo.PropertyChanged += (sender, e) => Console.WriteLine(e.PropertyName + " changed");
demo.Name = "Demo";
demo.LoggedMethod(DateTime.Now);
foreach (Action secured in new Action[] { demo.BadSecurityMethod, demo.GoodSecurityMethod })
{
    try
    {
        // Each call runs separately, so a denied call doesn't stop the other one.
        secured();
    }
    catch (Exception e)
    {
        Console.WriteLine(e.Message);
    }
}

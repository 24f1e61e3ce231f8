/*
 * Declares a delegate with the same sender and EventArgs shape as EventHandler.
 */
using System;
namespace Fenlerel.Mobile.v2.Controls
{
    public delegate void DataUpdateEventHandler(object sender, EventArgs e);
}

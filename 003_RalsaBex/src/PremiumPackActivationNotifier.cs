/*
 * Turns changes of the options' PremiumPackActivated property into this class's own
 * PremiumPackActivated event. The event is raised only when the new value is true, so deactivation
 * raises nothing.
 */
using Common;
using System;
using System.ComponentModel;

namespace RalsaBex
{
  public class PremiumPackActivationNotifier : IPremiumPackActivationNotifier
  {
    private readonly IOptions _options;

    public event EventHandler PremiumPackActivated;

    public PremiumPackActivationNotifier(IOptions options)
    {
      _options = options;
      _options.PropertyChanged += this.HandleOptionsPropertyChanged;
    }

    void HandleOptionsPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
      // Changes to any other property of the options are ignored.
      if ((propertyChangedEventArgs.PropertyName == "PremiumPackActivated")
        && _options.PremiumPackActivated)
      {
        if (PremiumPackActivated != null)
        {
          PremiumPackActivated(this, EventArgs.Empty);
        }
      }
    }
  }
}

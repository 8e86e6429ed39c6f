using System.ComponentModel;

namespace Common.Models
{
    /// <summary>
    /// Options the super-sale pack reads; they report their changes.
    /// </summary>
    public interface IFvdSuperSalePackOptions : INotifyPropertyChanged
    {
    }
}

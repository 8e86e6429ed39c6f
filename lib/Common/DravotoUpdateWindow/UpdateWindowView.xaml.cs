/*
 * A view whose constructor only loads its markup layout.
 */
namespace Common.DravotoUpdateWindow
{
    public partial class UpdateWindowView
    {
        public UpdateWindowView()
        {
            InitializeComponent();
        }
    }
}

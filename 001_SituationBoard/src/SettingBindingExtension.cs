/*
 * A Binding whose source is always Settings.Default in two-way mode, so XAML can bind a property
 * straight to an application setting by path.
 */
using SituationBoard.Properties;
using System.Windows.Data;

namespace SituationBoard
{
    public class SettingBindingExtension : Binding
    {
        public SettingBindingExtension()
        {
            Initialize();
        }

        public SettingBindingExtension(string path)
                    : base(path)
        {
            Initialize();
        }

        private void Initialize()
        {
            this.Source = Settings.Default;
            this.Mode = BindingMode.TwoWay;
        }
    }
}

/*
 * Base class for bindable models: subclasses call OnPropertyChanged with a property name to raise
 * PropertyChanged, which WPF bindings listen to.
 */
using System.ComponentModel;

namespace Common
{
    /// <summary>
    /// データバインド用モデルの基底クラス
    /// </summary>
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティの変更を通知する
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

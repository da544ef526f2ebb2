using Xunit;

namespace Agilent.Aria.SQLServerInstallWrapper.Tests
{
    /// <summary>
    /// Tests that ObservableBase raises a change under the property's name.
    /// </summary>
    public class ObservableBaseTests
    {
        /// <summary>
        /// A change raised through a lambda reaches PropertyChanged under the property's name.
        /// </summary>
        [Fact]
        public void RaisePropertyChangedUsesThePropertyName()
        {
            var observable = new Observable();
            string raisedName = null;
            observable.PropertyChanged += (sender, e) => raisedName = e.PropertyName;

            observable.Name = "AriaDatabase";

            Assert.Equal("Name", raisedName);
        }

        /// <summary>
        /// Represents an observable with one property.
        /// </summary>
        private class Observable : ObservableBase
        {
            /// <summary>
            /// m_name
            /// </summary>
            private string m_name;

            /// <summary>
            /// Name
            /// </summary>
            public string Name
            {
                get { return this.m_name; }
                set
                {
                    this.m_name = value;
                    this.RaisePropertyChanged(() => this.Name);
                }
            }
        }
    }
}

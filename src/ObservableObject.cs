using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Fendavex.EmailFile
{
	/// <summary>
	/// Base for view models. SetCallingProperty finds the property name from the call stack and
	/// raises PropertyChanging and PropertyChanged only for real changes. It also raises a matching
	/// Has... property when the class declares one.
	/// </summary>
	[Serializable]
	public class ObservableObject : INotifyPropertyChanged, INotifyPropertyChanging 
	{
		/// <summary>
		/// This is called (if used) before the value of the property is changed.  Note that SetProperty will only set the property if it does not equal the existing value.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;

		/// <summary>
		/// Called before a property is changed.  Note that it won't be changed if the value doesn't differ.
		/// </summary>
		/// <param name="propertyName"></param>
		protected virtual void OnPropertyChanging(string propertyName)
		{
			// Copied to a local so a handler removed between the null check and the call cannot
			// cause a NullReferenceException.
			PropertyChangingEventHandler handler = PropertyChanging;
			if(handler != null)
				handler(this, new PropertyChangingEventArgs(propertyName));
		}

		/// <summary>
		/// This is called (if used) after a property has been changed.  It's invoked after the backing value has been updated.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called after a property change occurs.  You might also wish to raise other explicit calls such as the following that can not be handled automatically:
		/// 
		/// OnPropertyChanged("HasErrors");
		/// 
		/// </summary>
		/// <param name="propertyName"></param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

        /// <summary>
		/// Helper to infer the name of the calling property (as the setter is here to set stuff from the property, not the property itself).
		/// <para>
		/// Use this method in place of <code>SetProperty</code> for greater inferring of the name.
		/// </para>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        protected void SetCallingProperty<T>(ref T backingStore, T value, Action onChanged = null, Action<T> onChanging = null, int propertyNameSearchStackDepth = 2, bool triggerHasOnPropertyChanged = true)
        {
            // NoInlining and NoOptimization keep this method as its own stack frame. That way the
            // depth handed down still counts to the property setter.
            this.SetProperty(ref backingStore, value, null, onChanged, onChanging, propertyNameSearchStackDepth, triggerHasOnPropertyChanged);
        }

        private void SetProperty<T>(ref T backingStore, T value, string propertyName, Action onChanged = null, Action<T> onChanging = null, int propertyNameSearchStackDepth = 1, bool triggerHasOnPropertyChanged = true)
		{
			if (string.IsNullOrEmpty(propertyName))
            {
				// The depth is raised by one for this method's own frame on the stack.
				propertyName = Functions.GetCallingPropertyName(propertyNameSearchStackDepth + 1);
            }
			
            // Equal values, by the type's default equality, return before any callback or event.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
				return;

			// onChanging sees the new value while the old one is still stored. onChanged runs
			// after the store and before PropertyChanged.
			if (onChanging != null)
				onChanging(value);

			OnPropertyChanging(propertyName);
			backingStore = value;
            
            if (onChanged != null)
				onChanged();

			OnPropertyChanged(propertyName);

            // For example, a change to FilePath also raises HasFilePath if the class declares a
            // public HasFilePath property.
            string dependent = "Has" + propertyName; // alert that the matching Has... property has also changed
            if (triggerHasOnPropertyChanged && this.GetType().GetProperty(dependent) != null)
            {
                OnPropertyChanged(dependent);
            }
        }

		/// <summary>
		/// Use this method at the top of your property setter to alert you if you're calling SetProperty with the wrong property name.
		/// This can help catch stupid refactoring mistakes.  Note that constants will most likely have to be replaced with string literals.
		/// <para>
		/// For Release builds, this method does not use any Reflection and thus you don't pay a performance penalty.
		/// </para>
		/// </summary>
		/// <param name="propertyName">This is the name of your property you're calling SetProperty with.  You can use a string literal or constant.</param>
		/// <param name="stackDepth">When you reflect the stack, use the following stack depths:
		/// 
		/// 1 - if you're reflecting inside SetProperty (typical)
		/// 2 - if you've got another depth in there, like you've decided to call OnPropertyChanged from a helper method instead of calling it directly
		/// 
		/// You can use more/less as appropriate for your situation.
		/// </param>
		[Conditional("DEBUG")]
		private void VerifyCallerIsProperty(string propertyName, int stackDepth)
		{
			// Frame 0 is this method, so stackDepth counts frames above it. Calls to this method
			// are removed from builds without DEBUG.
			StackTrace st = new StackTrace();
			StackFrame[] frames = st.GetFrames();

			if (frames != null)
            {
                StackFrame sf = frames[stackDepth];

                MethodBase mb = sf.GetMethod();
                if (!mb.Name.Equals("set_" + propertyName, StringComparison.InvariantCulture))
                {
                    throw new InvalidOperationException(String.Format("Called SetProperty for {0} from {1}", propertyName, mb.Name));
                }
            }
            else
            {
                throw new Exception("StackTrace.GetFrames() returned null.");
            }
		}
	}
}

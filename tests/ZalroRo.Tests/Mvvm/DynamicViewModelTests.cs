/*
 * Checks that DynamicViewModel<T> exposes the wrapped model's interface properties as dynamic
 * members. Reads and writes reach the model, and each write raises PropertyChanged with the
 * property name. Members the interface does not declare fail in the runtime binder.
 */
using System.Collections.Generic;
using Microsoft.CSharp.RuntimeBinder;
using Xunit;
using ZalroRo.Common.Mvvm.ViewModel;

namespace ZalroRo.Tests.Mvvm
{
    public class DynamicViewModelTests
    {
        public interface INamed
        {
            string Name { get; set; }
        }

        /// <summary>
        /// This interface declares nothing itself, so Name can only be found on its base interface.
        /// </summary>
        public interface IItem : INamed
        {
        }

        private class Item : IItem
        {
            public string Name { get; set; }
        }

        [Fact]
        public void BindingThroughTheWrapperReadsAndWritesTheModelAndNotifies()
        {
            var model = new Item { Name = "A" };
            var vm = new DynamicViewModel<IItem>(model);
            var changed = new List<string>();
            // Only the write below raises the event, so the list ends up holding a single name.
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            dynamic d = vm;

            // Name is declared on a base interface of IItem, found through its interfaces.
            Assert.Equal("A", (string)d.Name);
            d.Name = "B";

            Assert.Equal("B", model.Name);
            Assert.Equal(new[] { "Name" }, changed);
        }

        [Fact]
        public void UnknownMemberIsReportedByTheBinder()
        {
            dynamic d = new DynamicViewModel<IItem>(new Item());

            // The cast gives the lambda a plain object result for Assert.Throws. The get and the
            // set of the unknown member both throw.
            Assert.Throws<RuntimeBinderException>(() => (object)d.Missing);
            Assert.Throws<RuntimeBinderException>(() => d.Missing = 1);
        }
    }
}

/*
 * Checks RelayCommand's CanExecute and Execute, both with and without a predicate.
 */
using System;
using PRIVARA.UiCore;
using Xunit;

namespace PHDWin.Tests
{
    public class UiCoreTests
    {
        [Fact]
        public void RelayCommand_AsksItsPredicateOnlyForNonNullParametersAndRunsItsAction()
        {
            string ran = null;
            // This predicate would throw on null, so the false result for null shows it is not
            // called then.
            var command = new RelayCommand<string>(s => ran = s, s => s.Length > 1);

            Assert.False(command.CanExecute(null));
            Assert.False(command.CanExecute("a"));
            Assert.True(command.CanExecute("ab"));
            command.Execute("zz");
            Assert.Equal("zz", ran);
            // Without a predicate even null can execute, and a null action is rejected.
            Assert.True(new RelayCommand<string>(s => { }).CanExecute(null));
            Assert.Throws<ArgumentNullException>(() => new RelayCommand<string>(null));
        }
    }
}

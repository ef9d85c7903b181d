/*
 * Checks the shared ApplicationStatus singleton, whose flags decide what may run. The constructor
 * resets it to online and idle with no handler, since xUnit builds the class afresh for each test
 * but the singleton keeps earlier values.
 */
using DalnoVan.Common.Entities;
using Xunit;

namespace DalnoVan.Entities.Tests
{
    public class ApplicationStatusTests
    {
        private readonly ApplicationStatus status = ApplicationStatus.Instance;

        public ApplicationStatusTests()
        {
            status.OnApplicationStatusChanged = null;
            status.IsConnected = true;
            status.IsSqlWork = true;
            status.IsBackuping = status.IsRestoring = status.IsDeleting = status.IsAccountFull = false;
        }

        [Fact]
        public void StatusChangesAreNoticedOnceAndDecideWhatMayRun()
        {
            var notices = 0;
            status.OnApplicationStatusChanged = () => notices++;
            var current = status.GetCurrentStatus();
            Assert.True(current.IsStatusOnline && current.CanBackup && current.CanRestore);

            status.IsBackuping = true;
            // Setting the same value twice yields one notice, so the handler fires only when a
            // flag's value actually changes.
            status.IsBackuping = true;
            Assert.Equal(1, notices);
            // current was taken before the change and still reports it, so GetCurrentStatus
            // returns a view that follows later changes.
            Assert.True(current.IsProcessingBackupOrRestore);
            Assert.False(current.CanBackup || current.CanRestore);
        }

        [Fact]
        public void FullAccountRefusesBackupOnlyAndOfflineRefusesBoth()
        {
            status.IsAccountFull = true;
            Assert.False(status.CanBackup);
            Assert.True(status.CanRestore);

            status.IsSqlWork = false;
            Assert.False(status.IsStatusOnline);
            Assert.False(status.CanRestore);
        }
    }
}

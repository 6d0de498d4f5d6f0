using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DramaSnip.Global;
using DramaSnip.Model;
using DramaSnip.Repository;
using Xunit;

// GlobalDefine.UserId and the user folder are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DramaSnip.Tests
{
    /// <summary>
    /// Points the user folder (ApplicationData, from XDG_CONFIG_HOME) at a temporary folder,
    /// picks a new user and makes its tables as a caller does; the folder is removed afterwards.
    /// </summary>
    public abstract class DbTest : IDisposable
    {
        protected static readonly List<Type> ModelTypes =
            typeof(TCreationDataInfo).Assembly.GetTypes().Where(t => t.Namespace == "DramaSnip.Model").ToList();

        protected readonly string Root = Path.Combine(Path.GetTempPath(), "dramasnip-test-" + Guid.NewGuid().ToString("N"));
        private static long lastUser;

        protected DbTest()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            GlobalDefine.UserId = ++lastUser;
            DataBaseHelper.InitialStaticTable(GlobalDefine.UserId, ModelTypes);
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}

// Stand-in for the Windows Runtime's app service (Windows.ApplicationModel.AppService,
// Windows.Foundation.Collections.ValueSet and the AsTask() of System.WindowsRuntimeSystemExtensions).
// The service belongs to the Alririo Collection app, another program that is not here: this plain
// stand-in answers Success so that LaunchUWPService's code runs to its end.
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation.Collections;

namespace Windows.ApplicationModel.AppService
{
    public enum AppServiceConnectionStatus
    {
        Success
    }

    public enum AppServiceResponseStatus
    {
        Success
    }

    public sealed class AppServiceResponse
    {
        public AppServiceResponseStatus Status { get; internal set; }
    }

    public sealed class AppServiceConnection
    {
        public string AppServiceName { get; set; }
        public string PackageFamilyName { get; set; }

        /// <summary>
        /// Always Success whatever the names, whereas Windows reports a failure status when the
        /// service can't open.
        /// </summary>
        public Task<AppServiceConnectionStatus> OpenAsync()
        {
            return Task.FromResult(AppServiceConnectionStatus.Success);
        }

        public Task<AppServiceResponse> SendMessageAsync(ValueSet message)
        {
            return Task.FromResult(new AppServiceResponse { Status = AppServiceResponseStatus.Success });
        }
    }
}

namespace Windows.Foundation.Collections
{
    public sealed class ValueSet : Dictionary<string, object>
    {
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this Task<TResult> source)
        {
            return source;
        }
    }
}

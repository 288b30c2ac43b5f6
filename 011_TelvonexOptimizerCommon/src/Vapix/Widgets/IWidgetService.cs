using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Telvonex.OptimizerCommon.Vapix.Widgets {
    /// <summary>
    /// Shows, closes, previews and lists on-screen widgets stored on the site.
    /// </summary>
    public interface IWidgetService {
        /// <summary>
        /// Shows a widget by using the specified widget data and context.
        /// </summary>
        /// <param name="widgetData">An object containing data necessary to show the widget.</param>
        /// <param name="context">A string representing the context in which the widget is being shown.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task ShowWidgetAsync(WidgetData widgetData, string context);

        /// <summary>
        /// Closes an open widget by using the specified widget data and context.
        /// </summary>
        /// <param name="widgetData">An object containing data necessary to close the widget.</param>
        /// <param name="context">A string representing the context in which the widget is being closed.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task CloseWidgetAsync(WidgetData widgetData, string context);

        /// <summary>
        /// Retrieves the preview image of a widget based on the provided widget data.
        /// </summary>
        /// <param name="widgetData">An object containing data necessary to retrieve the preview.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. 
        /// The task result contains the preview image of the widget as a <see cref="BitmapImage"/>.
        /// </returns>
        Task<BitmapImage> GetWidgetPreviewAsync(WidgetData widgetData);

        /// <summary>
        /// Lists all instances of widgets saved to the site
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains the widgets as <see cref="WidgetData"/> instances.
        /// </returns>
        Task<IEnumerable<WidgetData>> ListAsync(CancellationToken ct = default);
    }
}

/*
 * Read-only endpoints under api/system that return configuration, documents, FAQ categories and
 * entries, popups and banners. Each action awaits one application-service call and returns its
 * ResultDto as it comes, with no status mapping.
 */
using belmerel.Attributes;
using belmerel.Constants;
using belmerel.DTOs.Response;
using belmerel.Services.IServices;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;

namespace belmerel.Controllers.API
{
    [ApiController]
    [Route("api/[controller]")]
    public class SystemController(IApplicationService applicationService) : ControllerBase
    {
        [HttpGet("configs")]
        public async Task<ResultDto> Configs()
        {
            return await applicationService.ConfigAsync();
        }

        /// <summary>
        /// The code selects the document to return and is passed to the service unchecked.
        /// </summary>
        [HttpGet("docs/{code}")]
        public async Task<ResultDto> Docs([FromRoute] string code)
        {
            return await applicationService.DocumentAsync(code);
        }

        [HttpGet("faq/categories")]
        public async Task<ResultDto> FaqCategories()
        {
            return await applicationService.FaqCategoriesAsync();
        }

        /// <summary>
        /// Search is optional and is not part of the route, so it binds from the query string.
        /// </summary>
        [HttpGet("faq/{code}")]
        public async Task<ResultDto> Faq([FromRoute] string code, string? search = null)
        {
            return await applicationService.FaqAsync(code, search);
        }

        [HttpGet("popup")]
        public async Task<ResultDto> Popup()
        {
            return await applicationService.PopupAsync();
        }

        [HttpGet("banner/{code}")]
        public async Task<ResultDto> Banner([FromRoute] string code)
        {
            return await applicationService.BannerAsync(code);
        }
    }
}

/*
 * Starts the web application. It registers Identity over SQLite, a JWT scheme, an external sign-in
 * stub, MVC, Razor Pages, the services and the repositories. Both SQLite stores, the Admin role
 * and the Config table are prepared before the pipeline runs. Order matters: the static Program
 * fields are set before anything reads them. HttpContextGetter is configured and the config cache
 * refreshed before the app serves requests.
 */
using System.Text;
using belmerel;
using belmerel.Data;
using belmerel.DTOs.Response;
using belmerel.Models;
using belmerel.Models.Interfaces;
using belmerel.Repository;
using belmerel.Services;
using belmerel.Services.IServices;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using Stubs;

var builder = WebApplication.CreateBuilder(args);
// Set first, because ContextFactory, Database, the Redis provider and StorageService read these
// static fields, not injected values.
Program.Configuration = builder.Configuration;
Program.ContentRoot = builder.Environment.ContentRootPath;
// For example, FileUploadRootSubPath "files" gives wwwroot/files, and a missing value gives
// wwwroot/upload, both relative to ContentRoot.
Program.StoragePath = Path.Combine("wwwroot",
    builder.Configuration["Components:StorageServices:FileSettings:FileUploadRootSubPath"] ?? "upload");

builder.Services.AddDbContext<DefaultDbContext>(options =>
    options.UseSqlite(builder.Configuration.GetConnectionString("DefaultConnection")));
// Accounts can sign in without confirming their e-mail first.
builder.Services.AddDefaultIdentity<IUser>(options => options.SignIn.RequireConfirmedAccount = false)
    .AddRoles<IdentityRole>()
    .AddEntityFrameworkStores<DefaultDbContext>();

// The admin site signs in with Identity's cookie; the API's account routes with the tokens JwtAuthService writes.
builder.Services.AddAuthentication()
    .AddJwtBearer("Bearer", options => options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuerSigningKey = true,
        IssuerSigningKeyResolver = (_, _, _, _) =>
            [new SymmetricSecurityKey(Encoding.UTF8.GetBytes(new SetupService().GetConfig("jwt:secret") ?? string.Empty))],
        ValidateIssuer = false,
        ValidateAudience = false,
        ClockSkew = TimeSpan.Zero
    })
    .AddExternalSignInStub("External", "External", options =>
        options.Email = builder.Configuration["ExternalSignIn:Email"] ?? string.Empty);

builder.Services.AddControllersWithViews();
builder.Services.AddRazorPages();
// An invalid model state answers 422 with a ResultDto whose body holds each field's errors, in
// place of the framework's default reply.
builder.Services.Configure<ApiBehaviorOptions>(options => options.InvalidModelStateResponseFactory = context =>
    new UnprocessableEntityObjectResult(new ResultDto(HeadDto.Status422UnprocessableEntity, context.ModelState)));

builder.Services.AddHttpContextAccessor();
builder.Services.AddScoped<IUserService, UserService>();
builder.Services.AddScoped<ITokenService, TokenService>();
builder.Services.AddScoped<IApplicationService, ApplicationService>();
// MailService is registered under two interfaces, so Identity UI's IEmailSender also sends through
// it. Being transient, each resolve builds a new instance.
builder.Services.AddTransient<IMailService, MailService>();
builder.Services.AddTransient<IEmailSender, MailService>();
builder.Services.AddTransient<ISetupService, SetupService>();
builder.Services.AddTransient<IJwtAuthService, JwtAuthService>();
builder.Services.AddTransient<IConfigRepository, ConfigRepository>();
builder.Services.AddTransient<IMemberRepository, MemberRepository>();
builder.Services.AddTransient<IEmailVerifyNumberRepository, EmailVerifyNumberRepository>();
builder.Services.AddTransient<IEmailVerifyTokenRepository, EmailVerifyTokenRepository>();
builder.Services.AddTransient<IRefreshTokenRepository, RefreshTokenRepository>();
builder.Services.AddTransient<IForumRepository, ForumRepository>();
// One RedisRepository serves the whole process, built from the Redis section.
builder.Services.AddSingleton<IRedisRepository>(_ =>
    new RedisRepository(builder.Configuration.GetSection("Redis").Get<RedisConfig>()!));

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the tables when the database is new but does not change the schema of
    // an existing one.
    scope.ServiceProvider.GetRequiredService<DefaultDbContext>().Database.EnsureCreated();
    var roles = scope.ServiceProvider.GetRequiredService<RoleManager<IdentityRole>>();
    // Admin is created once; later starts find it and skip this.
    if (!await roles.RoleExistsAsync("Admin"))
        await roles.CreateAsync(new IdentityRole("Admin"));
}
// The page store's schema comes from page.sql in the content root.
belmerel.Database.EnsureCreated(builder.Configuration.GetConnectionString("PageConnection")!,
    Path.Combine(Program.ContentRoot, "page.sql"));

// Settings missing from the Config table come from the Config section.
var configs = new ConfigRepository();
// The stored keys are read once, before the loop, and every addition is checked against them.
var stored = configs.GetAll();
// With relative paths, Config:site:name becomes the key site:name. Null values, such as section
// nodes, are skipped. A key already in the table is left alone, so edits made in the table win
// over the configuration.
foreach (var (key, value) in builder.Configuration.GetSection("Config").AsEnumerable(makePathsRelative: true))
    if (value != null && stored.ContainsKey(key) is false)
        configs.Add(new Config { Key = key, Value = value, CreatedAt = DateTime.Now });

Globals.Config.Version = builder.Configuration["AppConfig:AppVersion"] ?? string.Empty;
Globals.Config.BaseURL = builder.Configuration["AppConfig:BaseURL"] ?? string.Empty;
// An absolute path, by default ContentRoot/wwwroot/upload/Avatar.
Globals.Config.AvatarUploadPath = Path.Combine(Program.ContentRoot, Program.StoragePath, "Avatar");
// Must come before static code asks for the current request, such as Globals.SenderIP or
// Program.database.
HttpContextGetter.Configure(app.Services.GetRequiredService<IHttpContextAccessor>());
// Loads the Config table, now including the defaults added above, into Globals.Config.ConfigCache.
await new SetupService().RefreshConfigAsync();

if (!app.Environment.IsDevelopment())
    app.UseExceptionHandler("/Home/Error");

app.UseStaticFiles();
app.UseRouting();
// Authentication comes before authorization, and both come after routing, so endpoint metadata is
// known when the policies run.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllerRoute(name: "default", pattern: "{controller=Home}/{action=Index}/{id?}");
app.MapRazorPages();

app.Run();

public partial class Program
{
    /// <summary>The context of the current request, the one AddDbContext registers.</summary>
    public static DefaultDbContext database =>
        HttpContextGetter.HttpContext!.RequestServices.GetRequiredService<DefaultDbContext>();
    /// <summary>
    /// Null until the first top-level statement assigns it; code that reads it earlier fails.
    /// </summary>
    public static IConfiguration Configuration = null!;
    public static string ContentRoot = string.Empty;
    /// <summary>Uploads, under the content root.</summary>
    public static string StoragePath = string.Empty;
}

/*
 * Composes the web app: PostgreSQL through Entity Framework, Identity with cookie sign-in, the
 * TMDb client and a hosted seeder, the scoped application services, and MVC with area routes.
 * Before serving requests, it creates the database schema if it is missing.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using MovieTracker.Application.Abstraction;
using MovieTracker.Application.Implementation;
using MovieTracker.Infrastructure.API;
using MovieTracker.Infrastructure.BackgroundServices;
using MovieTracker.Infrastructure.Database;
using MovieTracker.Infrastructure.Database.Seeding;
using MovieTracker.Infrastructure.Identity;

// Dates are parsed with unspecified kind and stored as they are.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddDbContext<MovieTrackerDbContext>(options =>
    options.UseNpgsql(builder.Configuration.GetConnectionString("DefaultConnection")));

builder.Services.AddIdentity<User, Role>()
    .AddEntityFrameworkStores<MovieTrackerDbContext>()
    .AddDefaultTokenProviders();
// Unauthenticated requests to Authorize actions redirect here, which the admin tests check for
// anonymous clients.
builder.Services.ConfigureApplicationCookie(options => options.LoginPath = "/Security/Account/Login");

builder.Services.AddHttpContextAccessor();
builder.Services.AddHttpClient<TmdbApiClient>();
builder.Services.AddScoped<TmdbDataSeeder>();
builder.Services.AddHostedService<TmdbBackgroundSeeder>();

builder.Services.AddScoped<IMovieService, MovieService>();
builder.Services.AddScoped<ISeriesServis, SeriesServis>();
builder.Services.AddScoped<IRatingService, RatingService>();
builder.Services.AddScoped<IProfileService, ProfileService>();
builder.Services.AddScoped<ISearchService, SearchService>();
builder.Services.AddScoped<ISecurityService, SecurityIdentityService>();
builder.Services.AddScoped<IUserAppService, UserAppService>();
builder.Services.AddScoped<IAccountService, AccountService>();
builder.Services.AddScoped<IFileUploadService, FileUploadService>();

builder.Services.AddControllersWithViews();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the schema from the model when the database does not exist and leaves
    // an existing one untouched, without applying migrations.
    scope.ServiceProvider.GetRequiredService<MovieTrackerDbContext>().Database.EnsureCreated();
}

if (!app.Environment.IsDevelopment())
{
    app.UseExceptionHandler("/Home/Error");
}

app.UseStaticFiles();
app.UseRouting();
// Authentication must come after routing and before authorization so that Authorize sees the
// signed-in user.
app.UseAuthentication();
app.UseAuthorization();

// The area route comes first so that URLs such as /Admin/Movie/Select bind to their area;
// {area:exists} only matches areas that controllers declare.
app.MapControllerRoute(
    name: "areas",
    pattern: "{area:exists}/{controller=Home}/{action=Index}/{id?}");
app.MapControllerRoute(
    name: "default",
    pattern: "{controller=Home}/{action=Index}/{id?}");

app.Run();

public partial class Program { }

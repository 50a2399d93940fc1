/*
 * Runs TmdbDataSeeder repeatedly for the host's lifetime, once at startup and then every seven
 * days. Each pass resolves the seeder from a new DI scope and awaits SeedDataAsync, whose own
 * seven-day check makes a pass right after a restart return early.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MovieTracker.Infrastructure.Database.Seeding;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MovieTracker.Infrastructure.BackgroundServices;

public class TmdbBackgroundSeeder : BackgroundService
{
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger<TmdbBackgroundSeeder> _logger;

    public TmdbBackgroundSeeder(IServiceProvider serviceProvider, ILogger<TmdbBackgroundSeeder> logger)
    {
        _serviceProvider = serviceProvider;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // SeedDataAsync takes no token, so a running pass finishes even after stop is requested.
        // Cancellation during the wait throws from Task.Delay and ends the method.
        while (!stoppingToken.IsCancellationRequested)
        {
            using (var scope = _serviceProvider.CreateScope())
            {
                var seeder = scope.ServiceProvider.GetRequiredService<TmdbDataSeeder>();
                await seeder.SeedDataAsync();
            }

            _logger.LogInformation("TmdbDataSeeder was executed at {Time}", DateTime.UtcNow);
            // Interval: každých 7 dní
            await Task.Delay(TimeSpan.FromDays(7), stoppingToken);
        }
    }
}

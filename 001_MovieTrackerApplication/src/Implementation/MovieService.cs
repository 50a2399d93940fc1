using MovieTracker.Application.Abstraction;
using MovieTracker.Application.ViewModels;
using MovieTracker.Domain.Entities;

namespace MovieTracker.Application.Implementation;

public partial class MovieService : IMovieService
{
    public async Task<IEnumerable<Movie>> GetPopularMoviesAsync(int page = 1)
    {
        var apiResponse = await _movieAPIHelpercs.GetPopularMoviesAsync(page);
        return apiResponse.Results ?? Enumerable.Empty<Movie>();
    }

    public async Task AddMovieToUserWatchList(int userId, int apiMovieId)
    {
        EnsureInitialized();
        var watchListMovie = await _unitOfWork.Repository<WatchListMovie>()
                                .FindOneAsync(w => w.UserId == userId && w.MovieId == apiMovieId && w.ListType == MovieListType.WatchList);

        if (watchListMovie != null)
            return;

        var movie = await _unitOfWork.Repository<Movie>()
                                .FindOneAsync(m => m.TmdbId == apiMovieId);
        if (movie == null)
        {
            var movieDetails = await _movieAPIHelpercs.GetMovieDetailsAsync(apiMovieId);

            movie = new Movie
            {
                TmdbId = movieDetails.Id,
                Title = movieDetails.Title,
                Overview = movieDetails.Overview ?? "",
                ReleaseDate = movieDetails.ReleaseDate,
                VoteAverage = movieDetails.VoteAverage,
                PosterPath = movieDetails.PosterPath ?? "",
                Genres = movieDetails.Genres,
                Credits = movieDetails.Credits,
                Trailer = movieDetails.Trailer
            };

            await _unitOfWork.Repository<Movie>().AddAsync(movie);
            await _unitOfWork.CompleteAsync();
        }
        watchListMovie = new WatchListMovie
        {
            MovieId = movie.TmdbId,
            UserId = userId,
            ListType = MovieListType.WatchList
        };


        await _unitOfWork.Repository<WatchListMovie>().AddAsync(watchListMovie);
        await _unitOfWork.CompleteAsync();
    }

    public async Task AddMovieToUserWatchedList(int userId, int movieId)
    {
        EnsureInitialized();
        var watchListMovie = await _unitOfWork.Repository<WatchListMovie>()
                                .FindOneAsync(m => m.UserId == userId && m.MovieId == movieId && m.ListType == MovieListType.Watched);

        if (watchListMovie != null)
            return;

        var movie = await _unitOfWork.Repository<Movie>()
                                .FindOneAsync(m => m.TmdbId == movieId);
        if (movie == null)
        {
            var movieDetails = await _movieAPIHelpercs.GetMovieDetailsAsync(movieId);
            movie = new Movie
            {
                TmdbId = movieDetails.Id,
                Title = movieDetails.Title,
                Overview = movieDetails.Overview ?? "",
                ReleaseDate = movieDetails.ReleaseDate,
                VoteAverage = movieDetails.VoteAverage,
                PosterPath = movieDetails.PosterPath ?? "",
                Genres = movieDetails.Genres,
                Credits = movieDetails.Credits,
                Trailer = movieDetails.Trailer
            };
            await _unitOfWork.Repository<Movie>().AddAsync(movie);
            await _unitOfWork.CompleteAsync();
        }
        watchListMovie = new WatchListMovie
        {
            MovieId = movie.TmdbId,
            UserId = userId,
            ListType = MovieListType.Watched
        };
        await _unitOfWork.Repository<WatchListMovie>().AddAsync(watchListMovie);
        await _unitOfWork.CompleteAsync();
    }

    public async Task<IEnumerable<Movie>> GetToWatchList(int userId)
    {
        EnsureInitialized();
        var watchListMovies = await _unitOfWork.Repository<WatchListMovie>()
                                       .FindAsync(m => m.UserId == userId && m.ListType == MovieListType.WatchList);

        var movieIds = watchListMovies.Select(m => m.MovieId).ToList();

        var movies = new List<Movie>();
        foreach (var id in movieIds)
        {
            var movie = await _unitOfWork.Repository<Movie>().FindAsync(m => m.TmdbId == id);
            if (movie != null)
                movies.AddRange(movie);
        }
        return movies;
    }

    public async Task<IEnumerable<Movie>> GetWatchedList(int userId)
    {
        EnsureInitialized();
        var watchedMovies = await _unitOfWork.Repository<WatchListMovie>()
                                       .FindAsync(m => m.UserId == userId && m.ListType == MovieListType.Watched);

        var movieIds = watchedMovies.Select(m => m.MovieId).ToList();

        var movies = new List<Movie>();
        foreach (var id in movieIds)
        {
            var movie = await _unitOfWork.Repository<Movie>().FindAsync(m => m.TmdbId == id);
            if (movie != null)
                movies.AddRange(movie);
        }
        return movies;
    }

    public async Task<Movie> GetMovieDetailAsync(int movieId)
    {
        var movieDetail = await _movieAPIHelpercs.GetMovieDetailsAsync(movieId);
        return movieDetail;
    }

    public async Task RemoveMovieFromUserWatchList(int userId, int apiMovieId, MovieListType listType)
    {
        EnsureInitialized();

        var movie = await _unitOfWork.Repository<WatchListMovie>()
            .FindOneAsync(m => m.UserId == userId && m.MovieId == apiMovieId && m.ListType == listType);

        if (movie == null)
            return;
        _unitOfWork.Repository<WatchListMovie>().Remove(movie);

        await _unitOfWork.CompleteAsync();
    }

    public async Task<IEnumerable<Movie>> GetMoviesByGenreAsync(int genreId, int page = 1)
    {
        return await _movieAPIHelpercs.GetMoviesByGenreAsync(genreId, page);
    }

    public async Task<IEnumerable<GenreViewModel>> GetGenresAsync()
    {
        var genres = await _movieAPIHelpercs.GetGenresAsync();
        return genres.Select(g => new GenreViewModel { Id = g.Id, Name = g.Name }).ToList();
    }

    public async Task<string> GetMovieTrailerAsync(int movieId)
    {
        return await _movieAPIHelpercs.GetMovieTrailerAsync(movieId);
    }

    public async Task<List<string>> GetMovieWatchProvidersAsync(int movieId)
    {
        return await _movieAPIHelpercs.GetMovieWatchProvidersAsync(movieId);
    }

    public async Task<List<Actor>> GetMovieCastAsync(int apiMovieId)
    {
        return await _movieAPIHelpercs.GetMovieCastAsync(apiMovieId);
    }

    public async Task<Actor> GetActorDetailsAsync(int actorId)
    {
        return await _movieAPIHelpercs.GetActorDetailsAsync(actorId); 
    }



    public async Task<bool> DeleteMovieAsync(int movieId)
    {
        EnsureInitialized();
        var movieToDel = (await _unitOfWork.Repository<Movie>().FindAsync(m => m.Id == movieId)).FirstOrDefault();
        if (movieToDel == null)
        {
            return false;
        }

        _unitOfWork.Repository<Movie>().Remove(movieToDel);
        return await _unitOfWork.CompleteAsync();
    }

    public async Task<Movie?> GetMovieByIdAsync(int id)
    {
        EnsureInitialized();
        return await _unitOfWork.Repository<Movie>().GetByIdAsync(id);
    }

    public async Task<Actor?> GetActorByIdAsync(int id)
    {
        EnsureInitialized();
        return await _unitOfWork.Repository<Actor>().GetByIdAsync(id);
    }

    public async Task<bool> UpdateMovieAsync(Movie movie)
    {
        EnsureInitialized();
        _unitOfWork.Repository<Movie>().Update(movie);
        return await _unitOfWork.CompleteAsync();
    }

    public async Task<bool> DeleteActorAsync(int actorId)
    {
        EnsureInitialized();
        var actorToDel = (await _unitOfWork.Repository<Actor>().FindAsync(m => m.ActorId == actorId)).FirstOrDefault();
        if (actorToDel == null)
        {
            return false;
        }

        _unitOfWork.Repository<Actor>().Remove(actorToDel);
        return await _unitOfWork.CompleteAsync();
    }

    public async Task<bool> UpdateActorAsync(Actor actor)
    {
        EnsureInitialized();
        _unitOfWork.Repository<Actor>().Update(actor);
        return await _unitOfWork.CompleteAsync();
    }
}

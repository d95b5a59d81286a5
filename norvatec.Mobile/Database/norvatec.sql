CREATE TABLE [User] (
    Mobile varchar(15) PRIMARY KEY,
    FullName varchar(100),
    Email varchar(100),
    City varchar(50),
    Picture image NULL,
    DateTime datetime,
    FirebaseMessagingToken varchar(500),
    IsBlocked bit
);

CREATE TABLE Trip (
    Id int IDENTITY(1,1) PRIMARY KEY,
    Title varchar(100),
    DateStart date,
    TimeStart time,
    DateEnd date,
    Days int,
    TicketRate int,
    DiscountPercentage int,
    Picture image NULL,
    IsUpcoming bit,
    IsScheduled bit,
    IsCustomized bit
);

CREATE TABLE Booking (
    Id varchar(50) PRIMARY KEY,
    TripId int,
    UserId varchar(15),
    DateTime datetime,
    NoOfSeats int,
    SeatNumbers varchar(500),
    DepartureDate date,
    DepartureTime time,
    DepartureCity varchar(50),
    Status varchar(50)
);

CREATE TABLE Seat (
    Id int IDENTITY(1,1) PRIMARY KEY,
    TripId int,
    Number int,
    IsAvailable bit
);

CREATE TABLE Schedule (
    Id int IDENTITY(1,1) PRIMARY KEY,
    TripId int
);

CREATE TABLE ScheduleDay (
    Id int IDENTITY(1,1) PRIMARY KEY,
    ScheduleId int,
    Day int,
    Date date
);

CREATE TABLE ScheduleActivity (
    Id int IDENTITY(1,1) PRIMARY KEY,
    ScheduleDayId int,
    Title varchar(100),
    ShortDescription varchar(500),
    Icon varchar(100),
    Time time
);

CREATE TABLE PaymentDetail (
    BookingId varchar(50) PRIMARY KEY,
    SeparateRoomCharges int,
    Discount int,
    TotalAmount int,
    RemainingAmount int,
    PaidAmount int
);

CREATE TABLE Coupon (
    Code varchar(6) PRIMARY KEY,
    Discount int,
    Expiry date,
    StartFrom date
);

CREATE TABLE NewsFeed (
    Id int IDENTITY(1,1) PRIMARY KEY,
    Title nvarchar(200),
    Date datetime,
    Picture image NULL,
    Url varchar(500),
    Views int
);

CREATE TABLE Conversation (
    Id int IDENTITY(1,1) PRIMARY KEY,
    UserId varchar(15),
    Title varchar(100),
    DateTime datetime
);

CREATE TABLE ConversationMessage (
    Id int IDENTITY(1,1) PRIMARY KEY,
    ConversationId int,
    Message nvarchar(4000),
    DateTime datetime,
    IsFromUser bit
);

CREATE TABLE CustomizedTrip (
    Id int IDENTITY(1,1) PRIMARY KEY,
    Title varchar(100),
    Days int,
    TicketRate int,
    TimeStart time,
    TripId int
);
